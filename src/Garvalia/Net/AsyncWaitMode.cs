namespace Garvalia.Net
{
	/// <summary>
	/// <summary lang="en">Mode for synchronous block operations</summary>
	/// <summary lang="ja">同期ブロックの操作用モード</summary>
	/// <remarks>
	/// <summary lang="en">Mode for synchronous block operations</summary>
	/// <summary lang="ja">同期ブロックの操作用モード</summary>
	/// </remarks>
	public enum AsyncWaitMode
	{
		/// <summary>
		/// <summary lang="en">Reset</summary>
		/// <summary lang="ja">リセット</summary>
		/// </summary>
		Reset,
		/// <summary>
		/// <summary lang="en">WAIT</summary>
		/// <summary lang="ja">WAIT</summary>
		/// </summary>
		Wait,
		/// <summary>
		/// <summary lang="en">Set</summary>
		/// <summary lang="ja">セット</summary>
		/// </summary>
		Set
	}
}
