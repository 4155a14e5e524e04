/*
 * Builds a new MailMessage for forwarding an existing one and returns it as the result. The From
 * value is copied and the subject gets the context's ForwardingPrefix. MailContext settings decide
 * how the original is handled: left out, quoted with its attachments added again, or attached
 * whole as a message/rfc822 part under a short fixed text body.
 */
namespace Garvalia.Net.Mail.MailOperations {
	using System;
	using Garvalia;
	using Garvalia.Operations;
	using Garvalia.Net.RFC;
	using Garvalia.Net.RFC.MIME;

	public class GetForwardingOperation : CustomOperationBase {

		public override void Operate(IOperatable opr) {
			MailMessage newMsg = null;
			MailContext mc = MailContext.GetContext();
			MailMessage mail = opr as MailMessage;
			if(mail == null) {
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}
			newMsg = new MailMessage(mail.Encoding);
			newMsg.From = mail.From;
			string subj_pre = mail.GetHeaderFieldBody("Subject");
			if(subj_pre != null) {
				// For example, a prefix of "Fw: " and the subject "Hello" give "Fw: Hello". A
				// message with no Subject gets just the prefix.
				subj_pre = mc.ForwardingPrefix + subj_pre;
			} else {
				subj_pre = mc.ForwardingPrefix;
			}
			newMsg.SetHeaderFieldBody("Subject", subj_pre, true);
			if(mc.QuoteOriginalMessage) {
				if(!mc.QuoteAsRFC822) {
					// The quoted part from the original's "GetQuotedMessage" command becomes the
					// new message's first part. Then each part returned by "GetAttachments" is
					// passed to the new message's "AddAttachment" command.
					MIMEMessage quote = (MIMEMessage)mail.RunCommand("GetQuotedMessage", null);
					newMsg.MIMEMessages.Add(quote);
					MIMEMessage[] attachments = (MIMEMessage[])mail.RunCommand("GetAttachments", null);
					if(attachments != null && attachments.Length > 0) {
						foreach(MIMEMessage mmsg in attachments) {
							newMsg.RunCommand("AddAttachment", new object[]{mmsg});
						}
					}
				} else {
					MIMEContentMessage body = new MIMEContentMessage(mail.Encoding);
					body.SetHeaderFieldBody("Content-Type", "text/plain", true);
					// A fixed Japanese notice line serves as the plain-text body.
					body.Body = "オリジナルメッセージが添付されています。";
					MIMEContentMessage quote = new MIMEContentMessage(mail.Encoding);
					quote.SetHeaderFieldBody("Content-Type", "message/rfc822", true);
					// The whole original MailMessage becomes the child of the message/rfc822 part.
					// The text body is added before this part is attached.
					quote.MIMEMessages.Add(mail);
					newMsg.RunCommand("AddMailMessage", new object[]{body});
					newMsg.RunCommand("AddAttachment", new object[]{quote});
				}
			} else {
				// When quoting is off, the new message gets an empty body.
				newMsg.Body = "";
			}
			this.SetResult(newMsg);
		}
	}
}
