/*
 * Adds a Bcc recipient. It checks that both the display name and the address are strings, then
 * passes the field name "Bcc" with them to the message's "AddAddress" command.
 */
namespace Garvalia.Net.Mail.MailOperations {
	using System;
	using Garvalia;
	using Garvalia.Operations;
	using Garvalia.Net.RFC;

	public class AddBccOperation : CustomOperationBase {

		public override void Operate(IOperatable opr) {
			object[] prms = base.GetParameters();
			string name = null;
			string body = null;

			// Exactly two parameters are needed. A null name fails the is-string test and is
			// rejected here.
			if(prms.Length == 2) {
				if(prms[0] is string) {
					name = (string)prms[0];
				} else {
					throw new ArgumentException();
				}
				if(prms[1] is string) {
					body = (string)prms[1];
				} else {
					throw new ArgumentException();
				}
			} else {
				throw new ArgumentOutOfRangeException();
			}

			MailMessage mmsg = opr as MailMessage;
			if(mmsg == null) {
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

			mmsg.RunCommand("AddAddress", new Object[]{"Bcc", name, body});
		}
	}
}
