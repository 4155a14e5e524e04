namespace Garvalia.Net.RFC
{
	/// <summary>
	///  実メールの Body/Attachments、Embeds 情報の型が実装すべき IF
	/// </summary>
	public interface IRFCNamedEntity : IRFCEntity
	{
		/// <summary>
		/// ファイル名を取得、設定します
		/// </summary>
		string Name
		{
			// Holds the file name used for attachments and embedded parts.
			get;
			set ;
		}
	}
}
