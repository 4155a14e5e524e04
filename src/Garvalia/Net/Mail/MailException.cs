using System;

namespace Garvalia.Net.Mail
{
	/// <summary>
	/// メール処理周りの例外です。
	/// メール操作クラス関連のメソッドを実行する際に発生します。
	/// </summary>
	/// <remarks>RC</remarks>
	public class MailException : Exception
	{
		/// <summary>新しいインスタンスを初期化します。</summary>
		/// <remarks>RM</remarks>
		public MailException()
		{
		}

		/// <summary>指定されたメッセージを含んだ新しいインスタンスを初期化します。</summary>
		/// <param name="message">例外を記述するメッセージ</param>
		/// <remarks>RM</remarks>
		public MailException(string message) : base(message)
		{
		}

		/// <summary>
		/// インナー例外を含んだ新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="message">例外を記述するメッセージ</param>
		/// <param name="innerException">原因となるインナー例外</param>
		/// <remarks>RM</remarks>
		public MailException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
