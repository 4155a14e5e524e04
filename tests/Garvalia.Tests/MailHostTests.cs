/*
 * Runs the POP3 and SMTP clients against a live local mail server whose host and ports come from
 * environment variables, or from fixed defaults when those are unset. Before every test the
 * constructor empties the three test mailboxes. Most tests then send mail over SMTP, poll with
 * WaitFor until the server has filed it, and read it back over POP3, so one test covers both the
 * sending and the receiving side. Commands are run by name through RunCommand. Login opens an
 * authenticated session and Stat reads the message count from a STAT reply, and the other helpers
 * and tests build on these two.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Xml;
using Garvalia.Net.Mail;
using Garvalia.Net.Pop3;
using Garvalia.Net.Pop3.SpamPickers;
using Garvalia.Net.Smtp;
using Xunit;

namespace Garvalia.Tests
{
	/// <summary>
	/// Talks to the local dovecot (POP3) and postfix (SMTP) that tests/mailhost/start.sh starts.
	/// The tests share the mailboxes, so they run one after another in this one class.
	/// </summary>
	public class MailHostTests
	{
		/// <summary>
		/// A variable that is unset or empty falls back to its default, so a local run needs no
		/// configuration.
		/// </summary>
		static readonly string Host = Setting("GARVALIA_MAILHOST", "127.0.0.1");
		/// <summary>
		/// These are static initialisers, so a port variable that is not a number makes the whole
		/// class fail to initialise before any test runs.
		/// </summary>
		static readonly int Pop3Port = int.Parse(Setting("GARVALIA_POP3_PORT", "10110"));
		static readonly int SmtpPort = int.Parse(Setting("GARVALIA_SMTP_PORT", "10025"));

		static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			// An empty variable counts the same as a missing one, because an empty host or port
			// could never be used.
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		/// <summary>
		/// xUnit creates a new instance for each test, so this runs before every test. Each test
		/// starts with empty mailboxes and can assert exact message counts.
		/// </summary>
		public MailHostTests()
		{
			foreach (string user in new string[] { "alice", "bob", "carol" })
			{
				using (Pop3Client client = Login(user))
				{
					int count = Stat(client);
					for (int i = 1; i <= count; i++)
					{
						// DELE only marks a message. The QUIT below is what makes the server
						// remove the marked messages, and leaving it out would keep the old mail
						// for the next test.
						client.RunCommand("Pop3DeleCommand", i);
					}
					client.RunCommand("Pop3QuitCommand");
				}
			}
		}

		/// <summary>
		/// Connects and runs USER and PASS with the shared test password, then returns the open
		/// session; the caller disposes it.
		/// </summary>
		static Pop3Client Login(string user)
		{
			Pop3Client client = new Pop3Client(Host, Pop3Port);
			client.User = user;
			client.Pass = "secret";
			client.Connect();
			client.RunCommand("Pop3Listen");
			client.RunCommand("Pop3UserCommand");
			client.RunCommand("Pop3PassCommand");
			return client;
		}

		/// <summary>
		/// Takes the second token of a STAT reply of the form "+OK count size". For example, "+OK 2
		/// 320" splits into three tokens and gives 2.
		/// </summary>
		static int Stat(Pop3Client client)
		{
			Pop3Response stat = (Pop3Response)client.RunCommand("Pop3StatCommand");
			return int.Parse(stat.Status.Split(' ')[1]);
		}

		/// <summary>Polls the mailbox until it holds count messages, for at most 15 seconds.</summary>
		static void WaitFor(string user, int count)
		{
			// Each round opens a new session, because a POP3 session reports the mailbox as it
			// stood at login; mail that arrives later is seen only by a fresh login.
			Stopwatch watch = Stopwatch.StartNew();
			// This shows as -1 in the failure message only if no round finished within the 15
			// seconds.
			int now = -1;
			while (watch.Elapsed < TimeSpan.FromSeconds(15))
			{
				using (Pop3Client client = Login(user))
				{
					now = Stat(client);
					client.RunCommand("Pop3QuitCommand");
				}
				// The >= test lets a mailbox that holds more messages than asked pass too, so
				// count is a lower bound.
				if (now >= count)
				{
					return;
				}
				// Waits 200 ms between rounds, so the 15-second limit allows at most about 75
				// logins.
				Thread.Sleep(200);
			}
			Assert.Fail(user + " has " + now + " messages, not " + count);
		}

		static MailMessage Mail(string to, string subject, string body)
		{
			MailMessage mail = new MailMessage(Encoding.UTF8);
			mail.From = "bob@example.test";
			mail.To = to;
			mail.Subject = subject;
			mail.Body = body;
			return mail;
		}

		static SmtpClient Smtp()
		{
			SmtpClient client = new SmtpClient(Host, SmtpPort);
			client.LocalHost = "client.example.test";
			client.User = "bob";
			client.Pass = "secret";
			client.Connect();
			return client;
		}

		/// <summary>
		/// All messages travel in one SMTP session, handed to SendReceive as a single list.
		/// </summary>
		static void Deliver(params MailMessage[] mails)
		{
			using (SmtpClient client = Smtp())
			{
				client.SendReceive(new ArrayList(mails));
			}
		}

		/// <summary>
		/// Both messages come back in delivery order and raise one MailMessageReceived event each.
		/// With DeleteAfterReceive set, the second login must find the mailbox empty, which shows
		/// the deletion was committed on the server.
		/// </summary>
		[Fact]
		public void ReceivesMailboxWithUserPassAndDeletes()
		{
			Deliver(Mail("alice@example.test", "first", "one"), Mail("alice@example.test", "second", "two"));
			WaitFor("alice", 2);
			using (Pop3Client client = new Pop3Client(Host, Pop3Port))
			{
				client.User = "alice";
				client.Pass = "secret";
				client.DeleteAfterReceive = true;
				ArrayList events = new ArrayList();
				client.MailMessageReceived += delegate(object sender, MailEventArgs e) { events.Add(e); };
				Assert.True(client.Connect());
				client.ReceiveAllMessages();
				Assert.Equal(2, client.ReceivedMessages.Count);
				Assert.Equal(2, events.Count);
				Assert.Equal("first", client.ReceivedMessages[0].Subject);
				Assert.StartsWith("one", client.ReceivedMessages[0].Body);
				Assert.Equal("second", client.ReceivedMessages[1].Subject);
			}
			using (Pop3Client client = Login("alice"))
			{
				Assert.Equal(0, Stat(client));
			}
		}

		/// <summary>
		/// Logs in with APOP and without DeleteAfterReceive, so the next login still counts the
		/// message after it has been read.
		/// </summary>
		[Fact]
		public void ReceivesWithApopAndKeepsMail()
		{
			Deliver(Mail("alice@example.test", "apop", "body"));
			WaitFor("alice", 1);
			using (Pop3Client client = new Pop3Client(Host, Pop3Port))
			{
				client.User = "alice";
				client.Pass = "secret";
				client.AuthType = Pop3AuthType.Apop;
				client.Connect();
				client.RunCommand("ReceiveMessages");
				Assert.Equal("apop", client.ReceivedMessages[0].Subject);
			}
			using (Pop3Client client = Login("alice"))
			{
				Assert.Equal(1, Stat(client));
			}
		}

		/// <summary>
		/// Runs each POP3 command on its own in one session. The first body has a line that starts
		/// with a dot. SMTP sends that dot doubled and POP3 has to strip it again, so the body must
		/// come back exactly as written.
		/// </summary>
		[Fact]
		public void SinglePop3Commands()
		{
			Deliver(Mail("alice@example.test", "one", "a\r\n.b\r\nc"), Mail("alice@example.test", "two", "x\r\ny\r\nz"));
			WaitFor("alice", 2);
			using (Pop3Client client = Login("alice"))
			{
				Assert.Equal(2, Stat(client));
				Assert.Equal(2, ((Pop3Response)client.RunCommand("Pop3ListCommand")).List.Count);
				Assert.Equal(2, ((Pop3Response)client.RunCommand("Pop3UidlCommand")).Uidl.Count);

				MailMessage one = ((Pop3Response)client.RunCommand("Pop3RetrCommand", 1)).MailMessage;
				Assert.Equal("one", one.Subject);
				Assert.StartsWith("a\r\n.b\r\nc", one.Body);

				// TOP 2 1 returns the headers of message 2 and one line of its body, so the body
				// is only "x" with its CRLF.
				Pop3Response top = (Pop3Response)client.RunCommand("Pop3TopCommand", 2, 1);
				Assert.Equal("two", top.MailMessage.Subject);
				Assert.Equal("x\r\n", top.MailMessage.Body);

				Assert.StartsWith("+OK", ((Pop3Response)client.RunCommand("Pop3NoopCommand")).Status);
				Assert.StartsWith("+OK", ((Pop3Response)client.RunCommand("Pop3DeleCommand", 1)).Status);
				Assert.StartsWith("+OK", ((Pop3Response)client.RunCommand("Pop3QuitCommand")).Status);
			}
			using (Pop3Client client = Login("alice"))
			{
				// DELE marked message 1 and the QUIT above committed it, which leaves one message.
				Assert.Equal(1, Stat(client));
				// The server sends nothing unasked: a receive gives up after ReceiveTimeout.
				client.ReceiveTimeout = 500;
				Assert.Throws<Garvalia.Net.NetException>(() => client.Receive());
			}
		}

		/// <summary>
		/// PopBeforeSmtp logs in with the given user and password and then closes the connection
		/// itself. This is checked for USER/PASS and for APOP.
		/// </summary>
		[Fact]
		public void PopBeforeSmtpLogsInAndCloses()
		{
			using (Pop3Client client = new Pop3Client(Host, Pop3Port))
			{
				client.RunCommand("PopBeforeSmtp", "alice", "secret");
				Assert.False(client.Socket.Connected);
			}
			using (Pop3Client client = new Pop3Client(Host, Pop3Port))
			{
				client.AuthType = Pop3AuthType.Apop;
				client.RunCommand("PopBeforeSmtp", "alice", "secret");
				Assert.False(client.Socket.Connected);
			}
		}

		/// <summary>
		/// Each of the three pickers handles one message. The marker keeps the blank-subject mail
		/// as spam, with a [SPAM?] prefix and a High X-SpamPossibility header. The remover drops
		/// the "BUY NOW" mail from both lists, and the keyword picker files the third mail as spam.
		/// No message counts as received.
		/// </summary>
		[Fact]
		public void SpamPickersMarkRemoveAndReject()
		{
			MailMessage blank = Mail("alice@example.test", "", "b");
			MailMessage alpha = Mail("alice@example.test", "BUY NOW", "a");
			// The keyword mail uses ISO-2022-JP instead of the UTF-8 that Mail uses, and its
			// Japanese subject must still match once received.
			MailMessage keyword = new MailMessage(Encoding.GetEncoding("iso-2022-jp"));
			keyword.From = "bob@example.test";
			keyword.To = "alice@example.test";
			keyword.Subject = "未承諾広告※ セール";
			keyword.Body = "k";
			Deliver(blank, alpha, keyword);
			WaitFor("alice", 3);
			using (Pop3Client client = new Pop3Client(Host, Pop3Port))
			{
				client.User = "alice";
				client.Pass = "secret";
				client.AddSpamPicker(new SpamMarker(new BlankSubjectSpamPicker()));
				client.AddSpamPicker(new SpamRemover(new AlphabeticalSubjectSpamPicker()));
				client.AddSpamPicker(new RejectSubjectKeywordSpamPicker());
				client.Connect();
				client.ReceiveAllMessages();
				Assert.Empty(client.ReceivedMessages);
				Assert.Equal(2, client.SpamMessages.Count);
				Assert.StartsWith("[SPAM?]", client.SpamMessages[0].Subject);
				Assert.Equal("High", client.SpamMessages[0].GetHeaderFieldBody("X-SpamPossibility"));
				Assert.Contains("未承諾広告※", client.SpamMessages[1].Subject);
			}
			using (Pop3Client client = Login("alice"))
			{
				// Three messages were delivered and two remain, so of the three pickers only the
				// remover deleted its message from the server.
				Assert.Equal(2, Stat(client));
			}
		}

		/// <summary>
		/// Without UseESMTP the session greets with HELO. One message is addressed through To, Cc
		/// and Bcc, so each of the three mailboxes gets one copy.
		/// </summary>
		[Fact]
		public void SendsWithHeloToCcAndBcc()
		{
			MailMessage mail = Mail("alice@example.test", "helo", "line\r\n.\r\n.dot");
			mail.Cc = "bob@example.test";
			mail.Bcc = "carol@example.test";
			ArrayList sent = new ArrayList();
			using (SmtpClient client = Smtp())
			{
				client.MailMessageSent += delegate(object sender, MailEventArgs e) { sent.Add(e); };
				client.SendReceive(mail);
			}
			Assert.Single(sent);
			// SendReceive records its outcome on the message itself, as the SendResult property.
			Assert.Equal(SendResult.Complete, mail.GetProperty("SendResult"));
			foreach (string user in new string[] { "alice", "bob", "carol" })
			{
				WaitFor(user, 1);
			}
			// Reads the Bcc recipient's copy. Its body includes a line holding only a dot, which
			// ends SMTP DATA unless the dot is doubled in transit.
			using (Pop3Client client = Login("carol"))
			{
				MailMessage got = ((Pop3Response)client.RunCommand("Pop3RetrCommand", 1)).MailMessage;
				Assert.Equal("helo", got.Subject);
				Assert.StartsWith("line\r\n.\r\n.dot", got.Body);
			}
		}

		/// <summary>
		/// Each auth type gets its own EHLO session. Every send must report Complete, and the
		/// mailbox must end up with all three messages.
		/// </summary>
		[Fact]
		public void SendsWithEhloAndEachAuthType()
		{
			foreach (SmtpAuthType type in new SmtpAuthType[] { SmtpAuthType.Plain, SmtpAuthType.Login, SmtpAuthType.CramMD5 })
			{
				MailMessage mail = Mail("alice@example.test", "auth " + type, "b");
				using (SmtpClient client = Smtp())
				{
					client.UseESMTP = true;
					client.AuthType = type;
					client.RunCommand("SendMessage", mail);
				}
				Assert.Equal(SendResult.Complete, mail.GetProperty("SendResult"));
			}
			WaitFor("alice", 3);
		}

		/// <summary>
		/// The XML names the command and gives the message fields as child elements.
		/// OperateXmlCommand runs it on the connected client.
		/// </summary>
		[Fact]
		public void SendsFromXmlCommand()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<operations><command name=\"SendMessage\"><message>" +
				"<from>bob@example.test</from><to>alice@example.test</to><subject>xml</subject><body>from xml</body>" +
				"</message></command></operations>");
			using (SmtpClient client = Smtp())
			{
				client.OperateXmlCommand(doc);
			}
			WaitFor("alice", 1);
			using (Pop3Client client = Login("alice"))
			{
				Assert.Equal("xml", ((Pop3Response)client.RunCommand("Pop3RetrCommand", 1)).MailMessage.Subject);
			}
		}

		/// <summary>
		/// Drives SMTP one command at a time. RSET drops the first envelope, so its recipient must
		/// receive nothing, while the second envelope's recipient gets the raw DATA message.
		/// </summary>
		[Fact]
		public void SingleSmtpCommands()
		{
			using (SmtpClient client = Smtp())
			{
				client.LocalHost = null;
				client.RunCommand("SmtpListen");
				Assert.StartsWith("250", ((SmtpResponse)client.RunCommand("SmtpHeloCommand", "myhost.example.test")).Status);
				client.RunCommand("SmtpMailFromCommand", "<bob@example.test>");
				client.RunCommand("SmtpRcptToCommand", "<carol@example.test>");
				client.RunCommand("SmtpRsetCommand");
				client.RunCommand("SmtpMailFromCommand", "<bob@example.test>");
				client.RunCommand("SmtpRcptToCommand", "<alice@example.test>");
				// The raw body starts with a lone dot line, followed by a line that already begins
				// with two dots. Both must come back unchanged, so DATA doubles leading dots and
				// POP3 removes them. The unknown charset must not stop the message from being
				// parsed on receipt.
				SmtpResponse data = (SmtpResponse)client.RunCommand("SmtpDataCommand",
					Encoding.ASCII.GetBytes("Subject: raw\r\nContent-Type: text/plain; charset=x-unknown\r\n\r\n.\r\n..two\r\nend\r\n"));
				Assert.StartsWith("250", data.Status);
				Assert.StartsWith("221", ((SmtpResponse)client.RunCommand("SmtpQuitCommand")).Status);
			}
			WaitFor("alice", 1);
			using (Pop3Client client = Login("alice"))
			{
				MailMessage got = ((Pop3Response)client.RunCommand("Pop3RetrCommand", 1)).MailMessage;
				Assert.Equal("raw", got.Subject);
				Assert.StartsWith(".\r\n..two\r\nend\r\n", got.Body);
			}
			using (Pop3Client client = Login("carol"))
			{
				Assert.Equal(0, Stat(client));
			}
		}

		/// <summary>
		/// In both protocols the connection opens without error, and the wrong password surfaces
		/// only as an exception once mail is received or sent.
		/// </summary>
		[Fact]
		public void WrongPasswordsAreRefused()
		{
			using (Pop3Client client = new Pop3Client(Host, Pop3Port))
			{
				client.User = "alice";
				client.Pass = "wrong";
				client.Connect();
				Assert.Throws<Pop3Exception>(() => client.ReceiveAllMessages());
			}
			using (SmtpClient client = Smtp())
			{
				client.UseESMTP = true;
				client.Pass = "wrong";
				Assert.Throws<SmtpException>(() => client.SendReceive(Mail("alice@example.test", "x", "y")));
			}
		}
	}
}
