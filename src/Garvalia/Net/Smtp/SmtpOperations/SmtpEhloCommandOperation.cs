/*
 * Sends EHLO with the local host name and stores the extension lines of the reply on the client as
 * ESMTPResponse, where the AUTH operation looks for supported mechanisms.
 */
using System;
using System.Text;
using System.Net.Mail;
using Garvalia.Operations;
using Garvalia.Net.RFC;
using System.Collections;
using System.IO;

namespace Garvalia.Net.Smtp.SmtpOperations
{
	/// <summary>
	/// SmtpEhloCommandOperation の概要の説明です。
	/// </summary>
	public class SmtpEhloCommandOperation : StateableOperationBase
	{
		public override void Operate(IOperatable opr)
		{
			object[] parameters = GetParameters();
			string localHost = null;
			if (parameters != null
				&& parameters.Length > 0
				&& parameters[0] is string)
			{
				localHost = (string)parameters[0];
			}
			SmtpClient client = opr as SmtpClient;
			if (client == null)
			{
				throw new NotSupportedException(
					StringProvider.GetString("1040110020"));
			}
			if (localHost == null)
			{
				localHost = client.LocalHost;
			}
			// A non-empty name gets a leading space: "pc1" gives "EHLO pc1\r\n"; with no name the
			// line is just "EHLO".
			if (localHost != null && localHost.Length > 0)
			{
				localHost = " " + localHost;
			}
			string nl = "\r\n";
			IResponseMessage response 
				= client.SendReceive(
				new SmtpRequest(string.Format("EHLO{0}" + nl,localHost)));
			SmtpResponse smtpResponse = (SmtpResponse)response;
			using (StringReader sr = new StringReader(smtpResponse.Status))
			{
				string line = null;
				IList eSmtpResponses = new ArrayList();
				// The first reply line carries the server's name rather than an extension, so it
				// is skipped.
				sr.ReadLine();
				while ((line = sr.ReadLine()) != null)
				{
					if (line.Length > 0)
					{
						eSmtpResponses.Add(line);
					}
				}
				client.SetProperty("ESMTPResponse", eSmtpResponses);
			}
			SetResult(response);
		}
	}
}
