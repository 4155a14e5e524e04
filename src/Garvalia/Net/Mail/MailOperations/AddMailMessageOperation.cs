/*
 * Adds a body part to a MailMessage and keeps plain text ahead of other forms inside a
 * multipart/alternative part. The type of the first top-level part decides the outcome. The new
 * part becomes the only part, joins an existing alternative part, or is paired with the current
 * body in a new alternative part. Under multipart/mixed, the alternative part stays the first
 * child so that later children keep their place.
 */
namespace Garvalia.Net.Mail.MailOperations {
	using System;
	using Garvalia.Operations;
	using Garvalia.Net.RFC.MIME;

	public class AddMailMessageOperation : CustomOperationBase {

		public override void Operate(IOperatable opr) {
			MIMEContentMessage message = null;
			object[] prms = base.GetParameters();
			if(prms == null) {
				throw new ArgumentNullException();
			}
			if(prms.Length == 1 && prms[0] is MIMEContentMessage) {
				message = (MIMEContentMessage)prms[0];
			} else {
				throw new ArgumentException();
			}

			MIMEMessage target = opr as MailMessage;
			if(target == null) {
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

			// An empty message simply takes the part as its first top-level part.
			if(target.MIMEMessages.Count == 0) {
				target.MIMEMessages.Add(message);
				return;
			}

			MIMEMessage main = target.MIMEMessages[0];
			// A part with no Content-Type is text/plain (RFC 2045 5.2).
			string main_mt = (main.GetHeaderFieldBody("Content-Type") ?? "text/plain").ToLower();
			string message_mt = (message.GetHeaderFieldBody("Content-Type") ?? "text/plain").ToLower();

			if(main_mt.Equals("multipart/mixed")) {
				// A mixed part with no children takes the new part as its first child, without an
				// alternative wrapper.
				if(main.MIMEMessages.Count == 0) {
					main.MIMEMessages.Add(message);
					return;
				}
				MIMEMessage first = main.MIMEMessages[0];
				string first_mt = (first.GetHeaderFieldBody("Content-Type") ?? "text/plain").ToLower();
				if(first_mt.Equals("multipart/alternative")) {
					if(message_mt.Equals("text/plain")) {
						// Plain text goes first and other types go last. For example, adding
						// text/plain to an alternative part holding text/html gives [text/plain,
						// text/html].
						first.MIMEMessages.Insert(0, message);
					} else {
						first.MIMEMessages.Add(message);
					}
				} else {
					// The first child is not an alternative part. It is taken out and replaced at
					// index 0 by a new alternative part holding it and the new part, so later
					// children stay where they are.
					main.MIMEMessages.Remove(first);
					MIMEMessage newParent = new MIMEMessage(target.Encoding);
					newParent.SetHeaderFieldBody("Content-Type", "multipart/alternative", true);
					if(message_mt.Equals("text/plain")) {
						newParent.MIMEMessages.Add(message);
						newParent.MIMEMessages.Add(first);
					} else {
						newParent.MIMEMessages.Add(first);
						newParent.MIMEMessages.Add(message);
					}
					main.MIMEMessages.Insert(0, newParent);
				}
				return;
			}
			if(main_mt.Equals("multipart/alternative")) {
				if(message_mt.Equals("text/plain")) {
					main.MIMEMessages.Insert(0, message);
				} else {
					main.MIMEMessages.Add(message);
				}
				return;
			}
			// Any other first part is replaced at top level by an alternative part. Clear also
			// drops any top-level parts after the first.
			target.MIMEMessages.Clear();
			MIMEMessage parent = new MIMEMessage(target.Encoding);
			parent.SetHeaderFieldBody("Content-Type", "multipart/alternative", true);
			if(message_mt.Equals("text/plain")) {
				parent.MIMEMessages.Add(message);
				parent.MIMEMessages.Add(main);
			} else {
				parent.MIMEMessages.Add(main);
				parent.MIMEMessages.Add(message);
			}
			target.MIMEMessages.Add(parent);
		}
	}
}
