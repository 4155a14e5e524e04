/*
 * Adds a named group of mailboxes to an address-list header of a MailMessage. The given RFCGroup
 * is copied into a new group created from a MIMEAddress, so that encoder's line-length setting
 * applies. If the header exists as an address-list field, the address is appended. Otherwise a
 * header is parsed from the group's raw source text and added only if it is an address list.
 */
namespace Garvalia.Net.Mail.MailOperations {
	using System;
	using System.Text;
	using Garvalia;
	using Garvalia.Operations;
	using Garvalia.Net.RFC;
	using Garvalia.Net.RFC.Entities;
	using Garvalia.Net.RFC.MIME;
	using Garvalia.Net.RFC.MIME.Entities;

	public class AddGroupOperation : CustomOperationBase {
		public override void Operate(IOperatable opr) {
			object[] prms = base.GetParameters();
			string fieldName = null;
			RFCGroup group = null;

			if(prms == null) {
				throw new ArgumentNullException();
			}
			if(prms.Length == 2) {
				if(prms[0] is string) {
					fieldName = (string)prms[0];
				} else {
					throw new ArgumentException();
				}
				if(prms[1] == null) {
					throw new ArgumentNullException();
				}
				if(prms[1] is RFCGroup) {
					group = (RFCGroup)prms[1];
				} else {
					throw new ArgumentException();
				}
			} else {
				throw new ArgumentException();
			}

			MailMessage mmsg = opr as MailMessage;
			if(mmsg == null) {
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

			MIMEAddress addr = new MIMEAddress(mmsg.Encoding);
			// This uses the same line budget as single addresses: a "Cc" field gets 76 - (2 + 2) =
			// 72.
			addr.MaxLineLength = 76 - (2 + fieldName.Length);
			RFCGroup g = addr.CreateGroup();
			g.Name = group.Name;
			// Only Name and Body of each member are copied, into mailboxes created by addr.
			foreach(RFCMailBox m in group) {
				RFCMailBox mm = addr.CreateMailBox();
				mm.Name = m.Name;
				mm.Body = m.Body;
				g.Add(mm);
			}
			addr.Group = g;

			RFCHeaderField hfield = mmsg.GetCustomHeaderField(fieldName);

			if(hfield != null) {
				MIMEAddressListHeaderField ahfield = hfield as MIMEAddressListHeaderField;
				if(ahfield != null) {
					ahfield.AddressList.Add(addr);
					return;
				}
			} else {
				// For a new header, the group's GroupSource bytes are read as ASCII and parsed
				// again. The copied group built above is not used on this path.
				string src = Encoding.ASCII.GetString(group.GroupSource);
				RFCHeaderField fld = new RFCHeaderField(fieldName, src, mmsg.Encoding);
				if(fld.IsAddressList) {
					mmsg.AddHeaderField(fld);
					return;
				} else {
					throw new RFCException(StringProvider.GetString("5040400005"));
				}
			}
		}
	}
}
