/*
 * Collects the attachment parts of a MailMessage and returns them as a MIMEContentMessage array.
 * No result is set when there are none.
 */
namespace Garvalia.Net.Mail.MailOperations {
	using System;
	using System.Collections;
	using Garvalia;
	using Garvalia.Operations;
	using Garvalia.Net.RFC.MIME;

	public class GetAttachmentsOperation : CustomOperationBase {

		public override void Operate(IOperatable opr) {
			IList attachments = new ArrayList();
			MailMessage mail = opr as MailMessage;
			if(mail == null) {
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

			if(mail.MIMEMessages.Count > 0) {
				MIMEMessage msg = mail.MIMEMessages[0];
				string ct = msg.GetHeaderFieldBody("Content-Type");
				// Only a first top-level part whose Content-Type is exactly multipart/mixed is
				// examined, with no lower-casing. Its child at index 0 is the body and is never
				// returned.
				if(ct != null && ct.Equals("multipart/mixed")) {
					if(msg.MIMEMessages.Count > 1) {
						for(int i = 1; i < msg.MIMEMessages.Count; i++) {
							// A multipart attachment holds no content of its own and is skipped.
							if(msg.MIMEMessages[i] is MIMEContentMessage) attachments.Add(msg.MIMEMessages[i]);
						}
						if(attachments.Count > 0) {
							MIMEContentMessage[] ats = (MIMEContentMessage[])Array.CreateInstance(typeof(MIMEContentMessage), attachments.Count);
							attachments.CopyTo(ats, 0);
							attachments.Clear();
							attachments = null;
							this.SetResult(ats);
						}
					}
				}
			}
		}
	}
}
