/*
 * Appends a signature to the first plain-text body of a MailMessage. The bodies come from the
 * message's "GetMailMessages" command.
 */
namespace Garvalia.Net.Mail.MailOperations {
	using System;
	using System.Text;
	using Garvalia.Operations;
	using Garvalia.Net.RFC.MIME;

	public class AddSignatureOperation : CustomOperationBase {

		public override void Operate(IOperatable opr) {
			string signature = null;
			object[] prms = base.GetParameters();

			if(prms != null) {
				if(prms.Length == 1 && prms[0] is string) {
					signature = (string)prms[0];
				} else {
					throw new ArgumentException();
				}
			} else {
				throw new ArgumentNullException();
			}

			MailMessage target = opr as MailMessage;
			if(target == null) {
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

			MIMEContentMessage[] orgs = (MIMEContentMessage[])target.RunCommand("GetMailMessages", null);
			if(orgs != null) {
				foreach(MIMEContentMessage org in orgs) {
					string mimeType = org.GetHeaderFieldBody("Content-Type");
					// The match is exact and case-sensitive, and the return below means only the
					// first match is changed. If no part matches, the message is left unchanged.
					if(mimeType != null && mimeType.Equals("text/plain")) {
						StringBuilder buf = new StringBuilder(); 
						// The body becomes old body, CRLF, signature, CRLF. For example, "Hello"
						// with "--sig" gives "Hello\r\n--sig\r\n".
						buf.Append(org.Body + "\r\n");
						buf.Append(signature + "\r\n");
						org.Body = buf.ToString();
						return;
					}
				}
			}
			return;
		}
	}
}
