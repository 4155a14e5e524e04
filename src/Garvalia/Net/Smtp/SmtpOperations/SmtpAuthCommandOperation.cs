/*
 * Chooses an SMTP AUTH mechanism from the EHLO reply lines stored on the client as ESMTPResponse,
 * runs the matching auth command and keeps its reply as the result. When nothing was stored, no
 * authentication is tried.
 */
using System;

using Garvalia.Operations;
using Garvalia.Net.Smtp;
using Garvalia.Net.RFC;
using Garvalia.Net.RFC.MIME;
using System.Collections;

namespace Garvalia.Net.Smtp.SmtpOperations
{
	/// <summary>
	/// SmtpAuthCommandOperation の概要の説明です。
	/// </summary>
	public class SmtpAuthCommandOperation : CustomOperationBase
	{
		public override void Operate(IOperatable opr)
		{
			SmtpClient client = opr as SmtpClient;
			if (client == null)
			{
				throw new NotSupportedException(
					StringProvider.GetString("1040110020"));
			}
			//認証メソッド検出
			IList esmtpResponse = (IList)client.GetProperty("ESMTPResponse");
			if (esmtpResponse != null)
			{
				foreach (string response in esmtpResponse)
				{
					if (response.StartsWith("250 AUTH")
						|| response.StartsWith("250-AUTH"))
					{
						// Both prefixes are eight characters, so "250-AUTH PLAIN LOGIN" leaves "
						// PLAIN LOGIN", which splits into an empty entry, PLAIN and LOGIN; the
						// empty entry matches nothing.
						string[] authTypes = response.Substring(8).Split(' ');
						// First pass: the client's own AuthType is used only if the server lists
						// it.
						foreach (string authType in authTypes)
						{
							if ("PLAIN".Equals(authType)
								&& client.AuthType == SmtpAuthType.Plain)
							{
								SetResult(client.RunCommand("SmtpAuthPlainCommand"));
								return;
							}
							else if ("LOGIN".Equals(authType)
								&& client.AuthType == SmtpAuthType.Login)
							{
								SetResult(client.RunCommand("SmtpAuthLoginCommand"));
								return;
							}
							else if ("CRAM-MD5".Equals(authType)
								&& client.AuthType == SmtpAuthType.CramMD5)
							{

								SetResult(client.RunCommand("SmtpAuthCramMD5Command"));
								return;
							}
						}
						// Second pass: the first listed mechanism among PLAIN, LOGIN and CRAM-MD5
						// is used.
						foreach (string authType in authTypes)
						{
							if ("PLAIN".Equals(authType))
							{
								SetResult(client.RunCommand("SmtpAuthPlainCommand"));
								return;
							}
							else if ("LOGIN".Equals(authType))
							{
								SetResult(client.RunCommand("SmtpAuthLoginCommand"));
								return;
							}
							else if ("CRAM-MD5".Equals(authType))
							{
								SetResult(client.RunCommand("SmtpAuthCramMD5Command"));
								return;
							}
						}
						throw new NotSupportedException(StringProvider.GetString("5740110008"));
					}
				}
			}
		}
	}
}
