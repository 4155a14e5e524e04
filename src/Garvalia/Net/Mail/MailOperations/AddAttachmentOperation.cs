/*
 * Adds an attachment part to a MailMessage so that its first top-level part is a multipart/mixed
 * container. That container holds the body first and the attachments after it.
 */
namespace Garvalia.Net.Mail.MailOperations {
	using System;
	using Garvalia.Operations;
	using Garvalia.Net.RFC.MIME;

	public class AddAttachmentOperation : CustomOperationBase {
		public override void Operate(IOperatable opr) {
			MIMEContentMessage attachment = null;
			object[] prms = base.GetParameters();
			if(prms == null) {
				throw new ArgumentException();
			}
			if(prms.Length == 1 && prms[0] is MIMEContentMessage) {
				attachment = (MIMEContentMessage)prms[0];
			}

			MIMEMessage message = opr as MailMessage;
			if(message == null) {
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

			// A message with no parts has no body to attach to, so a MailException is thrown.
			if(message.MIMEMessages.Count == 0) {
				throw new MailException(StringProvider.GetString("7040110004"));
			}

			MIMEMessage main = message.MIMEMessages[0];
			// The Content-Type is lower-cased, so the check below ignores case.
			string mime_type = main.GetHeaderFieldBody("Content-Type").ToLower();

			if(mime_type.Equals("multipart/mixed")) {
				main.MIMEMessages.Add(attachment);
			} else {
				// The old first part is wrapped. The top-level list is cleared and replaced by a
				// new multipart/mixed part holding the old first part and then the attachment.
				// Clear also drops any later top-level parts.
				message.MIMEMessages.Clear();
				MIMEMessage parent = new MIMEContentMessage(message.Encoding);
				parent.SetHeaderFieldBody("Content-Type", "multipart/mixed", true);
				parent.MIMEMessages.Add(main);
				parent.MIMEMessages.Add(attachment);
				message.MIMEMessages.Add(parent);
			}
		}
	}
}
