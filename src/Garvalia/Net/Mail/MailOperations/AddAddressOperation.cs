/*
 * Adds one mailbox, given as a field name, an optional display name and an address, to an
 * address-list header of a MailMessage. If the message already has that header as an address-list
 * field, a new MIMEAddress is appended to it. Otherwise a header is built from text and added only
 * if it parses as an address list.
 */
namespace Garvalia.Net.Mail.MailOperations {
	using System;
	using Garvalia;
	using Garvalia.Operations;
	using Garvalia.Net.RFC;
	using Garvalia.Net.RFC.Entities;
	using Garvalia.Net.RFC.MIME;
	using Garvalia.Net.RFC.MIME.Entities;

	public class AddAddressOperation : CustomOperationBase {

		public override void Operate(IOperatable opr) {
			object[] prms = base.GetParameters();
			string fieldName = null;
			string name = null;
			string body = null;

			// Exactly three parameters are needed. The name may be null, and an address that is
			// not a string leaves body null.
			if(prms.Length == 3) {
				if(prms[0] is string) {
					fieldName = (string)prms[0];
				} else {
					throw new ArgumentException();
				}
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
				throw new ArgumentOutOfRangeException();
			}

			MailMessage mmsg = opr as MailMessage;
			if(mmsg == null) {
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

			MIMEAddress addr = new MIMEAddress(mmsg.Encoding);
			// This leaves room for the field name and two more characters on the line. For "To",
			// it gives 76 - (2 + 2) = 72.
			addr.MaxLineLength = 76 - (2 + fieldName.Length);
			RFCMailBox mailbox = addr.CreateMailBox();
			mailbox.Name = name;
			mailbox.Body = body;
			addr.MailBox = mailbox;
			RFCHeaderField hfield = mmsg.GetCustomHeaderField(fieldName);

			if(hfield != null) {
				MIMEAddressListHeaderField ahfield = hfield as MIMEAddressListHeaderField;
				if(ahfield != null) {
					ahfield.AddressList.Add(addr);
					return;
				}
			} else {
				string src = null;
				if(name != null && name.Length > 0) {
					// Name and address are joined as name<address> with no space. With no name, or
					// an empty one, only the address is used.
					src = name + "<" + body + ">";
				} else {
					src = body;
				}
				RFCHeaderField fld = new RFCHeaderField(fieldName, src, mmsg.Encoding);
				// A header that does not parse as an address list is not added, and an
				// RFCException is thrown.
				if(fld.IsAddressList) {
					mmsg.AddHeaderField(fld);
					return;
				} else {
					throw new RFCException(StringProvider.GetString("5040400005"), "2822");
				}
			}
		}
	}
}
