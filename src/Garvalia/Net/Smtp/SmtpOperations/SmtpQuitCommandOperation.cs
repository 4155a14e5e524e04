/*
 * Sends QUIT to end the SMTP session and keeps the server's reply as the result.
 */
using System;
using Garvalia.Operations;
using Garvalia.Net.RFC;
using System.Text;
using Garvalia.Net.RFC.MIME;
using Garvalia.Net;
using Garvalia.Net.Mail;

namespace Garvalia.Net.Smtp.SmtpOperations
{
	/// <summary>
	/// SmtpQuitCommand の概要の説明です。
	/// </summary>
	public class SmtpQuitCommandOperation : StateableOperationBase
	{
		public override void Operate(IOperatable opr)
		{
			SmtpClient client = opr as SmtpClient;
			
			if (client == null)
			{
				throw new NotSupportedException(
					StringProvider.GetString("1040110020"));
			}

			IResponseMessage response;
			// Takes no parameters; any set on the operation are ignored.
			response = client.SendReceive(new SmtpRequest("QUIT\r\n"));
			SetResult(response);
		}
	}
}
