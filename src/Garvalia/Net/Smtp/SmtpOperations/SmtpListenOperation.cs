/*
 * Performs an exchange with an empty request and stores the server's reply as the result;
 * SendMessage runs it first, before EHLO or HELO, to take the session's opening reply.
 */
using System;
using System.Net.Sockets;
using System.Text;
using Garvalia.Operations;
using Garvalia.Net.RFC.MIME;
using Garvalia.Net.RFC;
using System.Net.Mail;

namespace Garvalia.Net.Smtp.SmtpOperations
{
	/// <summary>
	/// SmtpListenOperation の概要の説明です。
	/// </summary>
	public class SmtpListenOperation : CustomOperationBase
	{
		public override void Operate(IOperatable opr)
		{
			SmtpClient client = opr as SmtpClient;
			if (client == null)
			{
				throw new NotSupportedException(
					StringProvider.GetString("1040110020"));
			}
			IResponseMessage response
				= client.SendReceive(new SmtpRequest(""));
			SetResult(response);
		}
	}
}
