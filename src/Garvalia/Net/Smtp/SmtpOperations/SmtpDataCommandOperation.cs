/*
 * Sends a message body with the SMTP DATA command: issues DATA, then writes the message bytes with
 * dot stuffing and the end-of-data marker, and keeps the server's replies as the result.
 */
using System;

using Garvalia.Operations;
using Garvalia.Net.RFC;
using System.Text;
using Garvalia.Net.RFC.MIME;

namespace Garvalia.Net.Smtp.SmtpOperations
{
	/// <summary>
	/// SmtpDataCommand の概要の説明です。
	/// </summary>
	public class SmtpDataCommandOperation : StateableOperationBase
	{

		public override void Operate(IOperatable opr)
		{
			// CR LF . CR LF ends the data; the server replies after it.
			byte[] tail =
				{
					RFCAscii.CR,
					RFCAscii.LF,
					RFCAscii.Period,
					RFCAscii.CR,
					RFCAscii.LF
				};
			SmtpClient client = opr as SmtpClient;
			object[] parameters = GetParameters();
			byte[] mailMessage = null;
			if (parameters.Length == 1 && parameters[0] is byte[])
			{
				mailMessage = (byte[])parameters[0];
			}
			if (client == null)
			{
				throw new NotSupportedException(
					StringProvider.GetString("1040110020"));
			}
			if (mailMessage != null)
			{
				IResponseMessage response;
				response = client.SendReceive(new SmtpRequest("DATA\r\n"));
				// Holds the DATA reply until the reply to the body replaces it.
				SetResult(response);
				using (ByteBuffer buffer = new ByteBuffer())
				{
					// A line that starts with "." gets a second one (RFC 5321 4.5.2).
					for (int n = 0; n < mailMessage.Length; n++)
					{
						// Example: bytes "a\r\n.b" are sent as "a\r\n..b"; a period at offset 0 is
						// doubled too.
						if (mailMessage[n] == RFCAscii.Period && (n == 0 || mailMessage[n - 1] == RFCAscii.LF))
						{
							buffer.Write(RFCAscii.Period);
						}
						buffer.Write(mailMessage[n]);
					}
					buffer.Write(tail);
					response = client.SendReceive(new SmtpRequest(buffer.ReadAll()));
				}
				SetResult(response);
			}
			else
			{
				throw new ArgumentException(
					 StringProvider.GetString("5740110003"));
			}
		}
	}
}
