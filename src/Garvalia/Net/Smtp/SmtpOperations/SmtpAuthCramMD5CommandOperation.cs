/*
 * Authenticates with AUTH CRAM-MD5: sends the command, decodes the base64 challenge from the
 * reply, and answers with the user name and a keyed digest in one base64 line. Credentials come
 * from two string parameters or else from the client.
 */
using System;

using Garvalia.Operations;
using Garvalia.Net.Smtp;
using Garvalia.Net.RFC;
using Garvalia.Net.RFC.MIME;
using Garvalia.Transform;
using Garvalia.Security.EncryptTransform;
using System.Text;

namespace Garvalia.Net.Smtp.SmtpOperations
{
	/// <summary>
	/// SmtpAuthCramMD5CommandOperation の概要の説明です。
	/// </summary>
	public class SmtpAuthCramMD5CommandOperation : CustomOperationBase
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
				// Parameters are used only as a pair; if either is missing, both values come from
				// the client's User and Pass.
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
				response = client.SendReceive(new SmtpRequest("AUTH CRAM-MD5\r\n"));
				// "334 " and the base64 challenge; the answer is the user and the HMAC-MD5 of
				// the challenge keyed by the password, in lower case hex (RFC 2195).
				byte[] challenge = new Base64Transform().Decode(Encoding.ASCII.GetBytes(
					((SmtpResponse)response).Status.Substring(4).Trim()));
				// The digest is turned into hex with dashes removed and lowered: digest bytes
				// 0xAB, 0x0C give "AB-0C", then "ab0c".
				string digest = BitConverter.ToString(new HMACMD5Transform(pass).Encode(challenge))
					.Replace("-", "").ToLower();
				string authCramMD5 = Encoding.ASCII.GetString(Base64Transform.FromString(
					user + " " + digest, Encoding.ASCII));
				// The server's final reply becomes the result.
				response = client.SendReceive(new SmtpRequest(authCramMD5 + "\r\n"));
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
