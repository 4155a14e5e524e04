namespace Garvalia.Net
{
	/// <summary>
	/// <summary lang="en">Confirmation callback method of data transfer situation</summary>
	/// <summary lang="ja">Confirmation callback method of data transfer situation</summary>
	/// <remarks>
	/// <summary lang="en">Confirmation callback method of data transfer situation</summary>
	/// <summary lang="ja">Confirmation callback method of data transfer situation</summary>
	/// </remarks>
	/// <param name="buffer">
	/// <summary lang="en">Transfer data</summary>
	/// <summary lang="ja">転送データ</summary>
	/// </param>
	/// <param name="state">
	/// <summary lang="en">Transfer status</summary>
	/// <summary lang="ja">転送ステータス</summary>
	/// </param>
	/// <returns>
	/// <summary lang="en">Completion flag</summary>
	/// <summary lang="ja">完了フラグ</summary>
	/// </returns>
	public delegate bool DataTransferCallback(byte[] buffer, object state);
}
