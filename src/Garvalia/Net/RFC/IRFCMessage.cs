namespace Garvalia.Net.RFC
{
	/// <summary>
	/// <see cref="IRFCMessage"/> インターフェイスの概要説明です。
	/// </summary>
	public interface IRFCMessage
	{
		/// <summary>
		/// メッセージソース
		/// </summary>
		byte[] MessageSource{get;set;}

		/// <summary>
		/// ヘッダ要素の取得
		/// </summary>
		RFCHeaderField[] Header
		{ 
			// Read only here; new fields are added through AddHeaderField.
			get; 
		}

		/// <summary>
		/// ヘッダフィールドを追加します
		/// </summary>
		void AddHeaderField(RFCHeaderField header);

		/// <summary>
		/// When create is set, a missing field is added instead of being skipped.
		/// </summary>
		void SetHeaderFieldBody(string name,string value,bool create);
		
		string GetHeaderFieldBody(string name);

		/// <summary>
		/// When create is set, a missing parameter is added to the named header field.
		/// </summary>
		void SetHeaderFieldParameterBody(string headerFieldName,string paramName, string body,bool create);

		string GetHeaderFieldParameterBody(string headerFieldName,string paramName);
	}
}
