/*
 * Authenticates with AUTH PLAIN, sending the command and then one base64 line that holds the
 * credentials, which come from two string parameters or from the client.
 */
using System;

using Garvalia.Operations;
using Garvalia.Net.Smtp;
using Garvalia.Net.RFC;
using Garvalia.Net.RFC.MIME;
using Garvalia.Transform;
using System.Text;

namespace Garvalia.Net.Smtp.SmtpOperations
{
	/// <summary>
	/// SmtpAuthPlainCommandOperation の概要の説明です。
	/// </summary>
	public class SmtpAuthPlainCommandOperation : CustomOperationBase
	{
		public override void Operate(IOperatable opr)
		{
			string user = null;
			string pass = null;
			object[] parameters = GetParameters();
			if (parameters != null
				&& parameters.Length == 2
				&& parameters[0] is string
				&& parameters[1] is string)
			{
				user = (string)parameters[0];
				pass = (string)parameters[1];
			}
			SmtpClient client = opr as SmtpClient;
			if (client != null)
			{
				// If either parameter is missing, both values are taken from the client.
				if (user == null || pass == null)
				{
					user = client.User;
					pass = client.Pass;
				}
				if(user==null)
				{
					throw new SmtpException(StringProvider.GetString("5740110004"));
				}
				if (pass == null)
				{
					throw new SmtpException(StringProvider.GetString("5740110005"));
				}
				IResponseMessage response = null;
				response = client.SendReceive(new SmtpRequest("AUTH PLAIN\r\n"));
				// The credential string is authorization id, authentication id and password joined
				// by NUL characters, with the user name as both ids: user "u" and password "p"
				// give "u\0u\0p" before encoding.
				string authPlain = Encoding.ASCII.GetString(Base64Transform.FromString(
					string.Format("{0}\0{0}\0{1}", user, pass), Encoding.ASCII));
				response = client.SendReceive(new SmtpRequest(authPlain + "\r\n"));
				SetResult(response);
			}
			else
			{
				throw new NotSupportedException(
					StringProvider.GetString("1040110020"));
			}
		}
	}
}
