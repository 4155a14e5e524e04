/*
 * Base for spam pickers. SetMailMessage stores the message that subclasses judge in IsSpam through
 * Mail, and the default Handle adds that message to client.SpamMessages.
 */
using System;

using Garvalia.Net.Mail;

namespace Garvalia.Net.Pop3.SpamPickers
{
	/// <summary>
	/// AbstractSpamPicker の概要の説明です。
	/// </summary>
	[Serializable]
	public abstract class AbstractSpamPicker : ISpamPicker
	{
		#region Fields

		/// <summary>
		/// Holds the last message passed in and stays null until SetMailMessage runs.
		/// </summary>
		private MailMessage _Mail = null;

		#endregion

		#region Constructors

		protected AbstractSpamPicker()
		{
		}

		#endregion

		#region Properties

		public abstract bool IsSpam
		{
			get;
		}

		protected MailMessage Mail
		{
			get { return _Mail; }
		}

		#endregion

		#region Methods

		public void SetMailMessage( MailMessage mail )
		{
			_Mail = mail;
		}

		public virtual void Handle( Pop3Client client, MailMessage mail )
		{
			client.SpamMessages.Add( mail );
		}

		#endregion
	}
}
