using System;

namespace Garvalia.Net.Mail
{
	/// <summary>
	/// MailSender が発生させるイベントで使用するイベントデータ
	/// </summary>
	/// <remarks>RC</remarks>
	public class MailEventArgs : EventArgs
	{
		/// <summary>新しいインスタンスを初期化します。</summary>
		/// <param name="mail">送信に失敗した電子メール</param>
		/// <remarks>RM</remarks>
		public MailEventArgs(MailMessage mail) : this(mail, MailContext.GetContext())
		{
		}

		/// <summary>
		/// The one-argument constructor takes the shared context from GetContext, so a later
		/// SetContext call does not change the context already held here.
		/// </summary>
		private MailMessage _Mail = null;
		private MailContext _Context = null;

		/// <summary>新しいインスタンスを初期化します。</summary>
		/// <param name="mail">送信に失敗した電子メール</param>
		/// <param name="context">送信に使用した MailContext</param>
		/// <remarks>RM</remarks>
		public MailEventArgs(MailMessage mail, MailContext context)
		{
			_Mail = mail;
			_Context = context;
		}

		/// <summary>送信に失敗した電子メールを取得します。</summary>
		/// <value>送信に失敗した MailMessage</value>
		/// <remarks>RM</remarks>
		public MailMessage Mail
		{
			get
			{
				return _Mail;
			}
		}
	}
}
