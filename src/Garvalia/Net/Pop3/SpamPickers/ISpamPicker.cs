/*
 * Describes a filter that receives a downloaded message, reports whether it is spam through
 * IsSpam, and handles the message using the Pop3Client.
 */
using Garvalia.Net.Mail;

namespace Garvalia.Net.Pop3.SpamPickers
{
	/// <summary>
	/// メール受信後、スパムメールにフィルタリングする<see cref="ISpamPicker"/>のinterface。
	/// </summary>
	public interface ISpamPicker
	{
		void SetMailMessage(MailMessage mail);
		bool IsSpam {get;}
		void Handle(Pop3Client client, MailMessage mail);
	}
}
