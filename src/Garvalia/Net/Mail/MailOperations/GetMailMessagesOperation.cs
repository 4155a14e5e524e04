/*
 * Finds the body parts of a MailMessage, leaving attachments out, and returns them as a
 * MIMEContentMessage array. No result is set when none are found. Only the first top-level part is
 * examined. Under multipart/mixed, only that part's first child is examined.
 */
namespace Garvalia.Net.Mail.MailOperations {
	using System;
	using System.Collections;
	using Garvalia;
	using Garvalia.Operations;
	using Garvalia.Net.RFC.MIME;

	public class GetMailMessagesOperation : CustomOperationBase {

		public override void Operate(IOperatable opr) {
			IList bodies = new ArrayList();
			MailMessage mail = opr as MailMessage;
			if(mail == null) {
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

			if(mail.MIMEMessages.Count > 0) {
				MIMEMessage msg = mail.MIMEMessages[0];
				// Content types are lower-cased here, so these checks ignore case.
				string ct = msg.ContentType == null ? null : msg.ContentType.ToLower();
				if(ct != null && ct.Equals("multipart/mixed")) {	// try skip attachments
					if(msg.MIMEMessages.Count > 0) {
						MIMEMessage msg2 = msg.MIMEMessages[0];
						string ct2 = msg2.ContentType == null ? null : msg2.ContentType.ToLower();
						if(ct2 != null && ct2.Equals("multipart/alternative")) {
							// Children of an alternative part that are themselves multipart are
							// skipped.
							foreach(MIMEMessage msg3 in msg2.MIMEMessages) {
								if(msg3 is MIMEContentMessage) bodies.Add(msg3);
							}
						} else if(ct2 != null && ct2.StartsWith("text/")) {
							bodies.Add(msg2);
						}
					}
				} else if(ct != null && ct.Equals("multipart/alternative")) {
					// A top-level alternative part yields all its content children in their stored
					// order, for example [text/plain, text/html].
					foreach(MIMEMessage msg2 in msg.MIMEMessages) {
						if(msg2 is MIMEContentMessage) bodies.Add(msg2);
					}
				} else if(ct != null && ct.StartsWith("text/")) {
					bodies.Add(msg);
				}

				if(bodies.Count > 0) {
					MIMEContentMessage[] bodyArray = (MIMEContentMessage[])Array.CreateInstance(typeof(MIMEContentMessage), bodies.Count);
					bodies.CopyTo(bodyArray, 0);
					bodies.Clear();
					bodies = null;
					this.SetResult(bodyArray);
				}
			}
		}
	}
}
