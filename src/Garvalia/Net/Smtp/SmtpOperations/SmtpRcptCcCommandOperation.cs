/*
 * Adds one copy recipient by sending RCPT TO with the single string parameter and keeps the reply
 * as the result.
 */
using System;
using System.Text;
using System.Net.Mail;
using Garvalia.Operations;
using Garvalia.Net.RFC;

namespace Garvalia.Net.Smtp.SmtpOperations
{
	/// <summary>
	/// SmtpRcptCcCommandOperation の概要の説明です。
	/// </summary>
	public class SmtpRcptCcCommandOperation : StateableOperationBase
	{
		public override void Operate(IOperatable opr)
		{
			SmtpClient client = opr as SmtpClient;
			object[] parameters = GetParameters();
			string ccAddress = null;
			if (parameters.Length == 1 && parameters[0] is string)
			{
				ccAddress = (string)parameters[0];
			}

			if (client == null)
			{
				throw new NotSupportedException(
					StringProvider.GetString("1040110020"));
			}
			if (ccAddress != null)
			{
				// Copy recipients need no distinct command; the server sees them as ordinary RCPT
				// TO recipients.
				IResponseMessage response = client.SendReceive(
					new SmtpRequest("RCPT TO: " + ccAddress + "\r\n"));
				SetResult(response);
			}
			else
			{
				throw new SmtpException(
					StringProvider.GetString("5740110002"));
			}
		}
	}
}
