/*
 * Authenticates with AUTH LOGIN, sending the user name and then the password as separate base64
 * lines. Credentials come from two string parameters or, when either is missing, from the client's
 * User and Pass.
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
	/// SmtpAuthLoginCommandOperation の概要の説明です。
	/// </summary>
	public class SmtpAuthLoginCommandOperation : CustomOperationBase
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
				if (user == null || pass == null)
				{
					user = client.User;
					pass = client.Pass;
				}
				// Both values must be set before anything is sent to the server.
				if(user==null)
				{
					throw new SmtpException(StringProvider.GetString("5740110004"));
				}
				if (pass == null)
				{
					throw new SmtpException(StringProvider.GetString("5740110005"));
				}
				// Both values are base64 encoded over their ASCII bytes.
				string authLogon = Encoding.ASCII.GetString(
					Base64Transform.FromString(user, Encoding.ASCII));
				string authPass = Encoding.ASCII.GetString(
					Base64Transform.FromString(pass, Encoding.ASCII));
				IResponseMessage response = null;
				// Each line follows the previous reply; only the reply to the password line is
				// kept as the result.
				response = client.SendReceive(new SmtpRequest("AUTH LOGIN\r\n"));
				response = client.SendReceive(new SmtpRequest(authLogon + "\r\n"));
				response = client.SendReceive(new SmtpRequest(authPass + "\r\n"));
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
