/*
 * Adds a single mailbox to a mailbox-list header of a MailMessage, using a MIMEMailBox directly.
 * If a MIMEMailBoxListHeaderField already exists, the mailbox is appended to it. A missing header
 * is built from text and added only if it parses as a mailbox list.
 */
namespace Garvalia.Net.Mail.MailOperations {
	using System;
	using Garvalia;
	using Garvalia.Operations;
	using Garvalia.Net.RFC;
	using Garvalia.Net.RFC.Entities;
	using Garvalia.Net.RFC.MIME;
	using Garvalia.Net.RFC.MIME.Entities;

	public class AddMailBoxOperation : CustomOperationBase {

		public override void Operate(IOperatable opr) {
			object[] prms = base.GetParameters();
			string fieldName = null;
			string name = null;
			string body = null;

			if(prms == null) {
				throw new ArgumentNullException();
			}
			if(prms.Length == 3) {
				if(prms[0] is string) {
					fieldName = (string)prms[0];
				} else {
					throw new ArgumentException();
				}
				// The name may be null. A body that is not a string leaves body null.
				if(prms[1] != null) {
					if(prms[1] is string) {
						name = (string)prms[1];
					} else {
						throw new ArgumentException();
					}
				}
				if(prms[2] is string) {
					body = (string)prms[2];
				}
			} else {
				throw new ArgumentException();
			}

			MailMessage mmsg = opr as MailMessage;
			if(mmsg == null) {
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

			MIMEMailBox mailbox = new MIMEMailBox(mmsg.Encoding);
			// For "From", this is 76 - (2 + 4) = 70.
			mailbox.MaxLineLength = 76 - (2 + fieldName.Length);
			mailbox.Name = name;
			mailbox.Body = body;

			RFCHeaderField hfield = mmsg.GetCustomHeaderField(fieldName);

			if(hfield != null) {
				MIMEMailBoxListHeaderField ahfield = hfield as MIMEMailBoxListHeaderField;
				if(ahfield != null) {
					ahfield.MailBoxList.Add(mailbox);
					return;
				}
			} else {
				string src = null;
				if(name != null && name.Length > 0) {
					// The text form is name <address>, with a space before the bracket. With no
					// name, or an empty one, only the address is used.
					src = name + " <" + body + ">";
				} else {
					src = body;
				}
				RFCHeaderField fld = new RFCHeaderField(fieldName, src, mmsg.Encoding);
				// The parsed field must be a mailbox list. Otherwise nothing is added and an
				// RFCException is thrown.
				if(fld.IsMailBoxList) {
					mmsg.AddHeaderField(fld);
					return;
				} else {
					throw new RFCException(StringProvider.GetString("5040400003"));
				}
			}
		}
	}
}
