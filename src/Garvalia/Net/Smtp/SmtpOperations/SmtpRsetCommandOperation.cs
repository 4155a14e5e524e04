/*
 * Sends RSET, which makes the server abandon the current mail transaction, and keeps the reply as
 * the result; SendMessage issues this command after a message fails.
 */
using System;
using Garvalia.Operations;
using Garvalia.Net.RFC;

namespace Garvalia.Net.Smtp.SmtpOperations
{
	/// <summary>
	/// SmtpRsetCommand の概要の説明です。
	/// </summary>
	public class SmtpRsetCommandOperation : StateableOperationBase
	{
		public override void Operate(IOperatable opr)
		{
			SmtpClient client = opr as SmtpClient;
			
			if (client == null)
			{
				throw new NotSupportedException(
					StringProvider.GetString("1040110020"));
			}
			IResponseMessage response = client.SendReceive(
				new SmtpRequest("RSET\r\n"));
			SetResult(response);
		}
	}
}
