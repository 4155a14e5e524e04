namespace Garvalia.Net
{
	/// <summary>
	/// <summary lang="en">Operation callback method to synchronous block</summary>
	/// <summary lang="ja">Operation callback method to synchronous block</summary>
	/// <remarks>
	/// <summary lang="en">Operation callback method to synchronous block</summary>
	/// <summary lang="ja">Operation callback method to synchronous block</summary>
	/// </remarks>
	/// <param name="action" type="ClientAction">
	/// <summary lang="en">Communication operation</summary>
	/// <summary lang="ja">通信オペレーション</summary>
	/// </param>
	/// <param name="mode" type="AsyncWaitMode">
	/// <summary lang="en">Synchronous operation mode</summary>
	/// <summary lang="ja">同期操作モード</summary>
	/// </param>
	public delegate void AsyncWaitCallback(ClientAction action, AsyncWaitMode mode);
}
