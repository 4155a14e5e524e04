using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Garvalia.Net.Mail;
using Garvalia.Net.Pop3;
using Garvalia.Net.RFC.MIME;
using Garvalia.Net.Smtp;

namespace Garvalia.Example
{
	/// <summary>
	/// Sends a mail with a file attached to the user's own address over SMTP and receives it over
	/// POP3, from the local servers that tests/mailhost/start.sh starts.
	/// Usage: Example.exe FILE [USER [PASSWORD]] (defaults alice, secret); the host and ports are
	/// read from GARVALIA_MAILHOST, GARVALIA_SMTP_PORT and GARVALIA_POP3_PORT.
	/// </summary>
	public class Program
	{
		static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: Example.exe FILE [USER [PASSWORD]]");
				return 2;
			}
			string host = Setting("GARVALIA_MAILHOST", "127.0.0.1");
			int smtpPort = int.Parse(Setting("GARVALIA_SMTP_PORT", "10025"));
			int pop3Port = int.Parse(Setting("GARVALIA_POP3_PORT", "10110"));
			string user = args.Length > 1 ? args[1] : "alice";
			string pass = args.Length > 2 ? args[2] : "secret";
			Console.OutputEncoding = new UTF8Encoding(false);

			MailMessage mail = new MailMessage(Encoding.UTF8);
			mail.From = user + "@example.test";
			mail.To = user + "@example.test";
			mail.Subject = "Grüße aus Garvalia";
			mail.MessageId = "<" + Guid.NewGuid() + "@example.test>";
			mail.Date = DateTime.UtcNow.ToString("r");
			mail.Body = "Hallo, die Datei liegt bei.";
			mail.RunCommand("AddAttachment", mail.RunCommand("CreateAttachment", args[0]));

			using (SmtpClient smtp = new SmtpClient(host, smtpPort))
			{
				smtp.LocalHost = "client.example.test";
				smtp.UseESMTP = true;
				smtp.User = user;
				smtp.Pass = pass;
				if (!smtp.Connect())
				{
					Console.Error.WriteLine("could not connect to " + host + ":" + smtpPort);
					return 1;
				}
				smtp.SendReceive(mail);
			}
			Console.WriteLine("sent " + mail.MessageId);

			// Delivery takes a moment: receive until the mail sent is among those received.
			Stopwatch watch = Stopwatch.StartNew();
			bool found = false;
			while (!found && watch.Elapsed < TimeSpan.FromSeconds(15))
			{
				using (Pop3Client pop = new Pop3Client(host, pop3Port))
				{
					pop.User = user;
					pop.Pass = pass;
					if (!pop.Connect())
					{
						Console.Error.WriteLine("could not connect to " + host + ":" + pop3Port);
						return 1;
					}
					pop.ReceiveAllMessages(true);
					foreach (MailMessage received in pop.ReceivedMessages)
					{
						Console.WriteLine();
						Console.WriteLine("From:    " + received.From);
						Console.WriteLine("Subject: " + received.Subject);
						Console.WriteLine("Date:    " + received.Date);
						Console.WriteLine("Body:    " + received.Body.TrimEnd());
						// GetAttachments gives null for a mail with none.
						foreach (MIMEContentMessage attachment in (MIMEContentMessage[])received.RunCommand("GetAttachments") ?? new MIMEContentMessage[0])
						{
							Console.WriteLine("Attachment: "
								+ attachment.GetHeaderFieldParameterBody("Content-Disposition", "filename")
								+ ", " + attachment.BinaryBody.Length + " bytes");
						}
						found |= received.MessageId == mail.MessageId;
					}
				}
				if (!found) Thread.Sleep(500);
			}
			return found ? 0 : 1;
		}
	}
}
