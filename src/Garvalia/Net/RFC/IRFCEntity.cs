using System.Text;

namespace Garvalia.Net.RFC
{
	/// <summary>
	///  実メールの Body/MultiPartBody の情報提供が可能な型が実装すべき IF
	/// </summary>
	public interface IRFCEntity
	{
		/// <summary>
		/// エンコードオブジェクトを取得、設定します
		/// </summary>
		Encoding Encoding
		{
			get;
			set ;
		}

		/// <summary>
		/// エンコード済 Body を取得、設定します
		/// </summary>
		string Body
		{
			// Holds the body after it has been encoded.
			get;
			set;
		}

		/// <summary>
		/// 1行の最大文字数を取得、設定します
		/// </summary>
		int MaxLineLength
		{
			// Sets the maximum number of characters allowed on one line.
			get;
			set;
		}
	}

}
