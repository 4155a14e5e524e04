namespace Garvalia.Net
{
	/// <summary>
	/// <summary lang="en">Communication operation type</summary>
	/// <summary lang="ja">通信操作タイプ</summary>
	/// <remarks>
	/// <summary lang="en">Communication operation type</summary>
	/// <summary lang="ja">通信操作タイプ</summary>
	/// </remarks>
	public enum ClientAction
	{
		/// <summary>
		/// <summary lang="en">Communication operation: Connect</summary>
		/// <summary lang="ja">通信操作：コネクト</summary>
		/// </summary>
		Connect,
		/// <summary>
		/// <summary lang="en">Communication operation: Send</summary>
		/// <summary lang="ja">通信操作：送信</summary>
		/// </summary>
		Send,
		/// <summary>
		/// <summary lang="en">Communication operation: Receive</summary>
		/// <summary lang="ja">通信操作：受信</summary>
		/// </summary>
		Receive,
		/// <summary>
		/// <summary lang="en">Communication operation: Accept</summary>
		/// <summary lang="ja">通信操作：受付け</summary>
		/// </summary>
		Accept
	}
}
