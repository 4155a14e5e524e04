/*
 * Tests composing, parsing, replying to and forwarding mail messages with no server involved. Most
 * checks build a message, turn it into bytes through MessageSource, and parse those bytes into a
 * new object with Parse, so both the writer and the reader are exercised. The process-wide
 * MailContext supplies sender, reply, signature and quoting settings. Each test starts and ends
 * with a fresh context, so flags set in one test do not reach the next. Files for attachments live
 * in a temporary directory that belongs to a single test.
 */
using System;
using System.IO;
using System.Text;
using Garvalia.Net.Mail;
using Garvalia.Net.RFC;
using Garvalia.Net.RFC.Entities;
using Garvalia.Net.RFC.MIME;
using Xunit;

// MailContext and MIMEContext are process-wide, and the mail-server tests share mailboxes.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garvalia.Tests
{
	/// <summary>
	/// Implementing IDisposable makes xUnit call Dispose after each test, which removes that test's
	/// temporary directory.
	/// </summary>
	public class MailTests : IDisposable
	{
		static readonly Encoding Jis = Encoding.GetEncoding("iso-2022-jp");
		/// <summary>
		/// A new GUID for every instance gives each test its own directory, so files from different
		/// tests never meet.
		/// </summary>
		readonly string _Dir = Path.Combine(Path.GetTempPath(), "garvalia-" + Guid.NewGuid().ToString("N"));

		public MailTests()
		{
			Directory.CreateDirectory(_Dir);
			MailContext.SetContext(new MailContext());
		}

		public void Dispose()
		{
			foreach (string file in Directory.GetFiles(_Dir))
			{
				// Some tests mark files read-only. On Windows a recursive delete fails on
				// read-only files, so the attributes are reset first.
				File.SetAttributes(file, FileAttributes.Normal);
			}
			Directory.Delete(_Dir, true);
			// The context is reset again on the way out, so settings this test changed do not
			// reach tests in other classes that read the context.
			MailContext.SetContext(new MailContext());
		}

		/// <summary>
		/// Returns what a receiver would see: a new message parsed from the serialized bytes of
		/// mail.
		/// </summary>
		static MailMessage Parse(MailMessage mail)
		{
			MailMessage back = new MailMessage(Encoding.ASCII);
			back.MessageSource = mail.MessageSource;
			return back;
		}

		/// <summary>
		/// Counts the text/plain body parts. The tests use it to check that setting Body a second
		/// time replaces the text and does not add another part.
		/// </summary>
		static int PlainParts(MailMessage mail)
		{
			int count = 0;
			foreach (MIMEMessage part in (MIMEMessage[])mail.RunCommand("GetMailMessages"))
			{
				if (part.ContentType == "text/plain")
				{
					count++;
				}
			}
			return count;
		}

		[Fact]
		public void ComposesAndParsesBack()
		{
			MailMessage mail = new MailMessage(Encoding.UTF8);
			mail.From = "Ann <ann@example.test>";
			mail.To = "bob@example.test";
			mail.Cc = "cy@example.test";
			mail.Bcc = "di@example.test";
			mail.ReplyTo = "list@example.test";
			mail.Subject = "Grüße";
			mail.Date = "Mon, 2 Jan 2006 15:04:05 +0000";
			mail.Body = "first";
			// The second assignment replaces the first, and PlainParts confirms that there is
			// still one plain part.
			mail.Body = "zweite Grüße";
			Assert.Equal(1, PlainParts(mail));
			// After DefaultTextType is switched, the next Body assignment fills an HTML part next
			// to the plain one.
			mail.DefaultTextType = TextType.Html;
			mail.Body = "<b>html</b>";

			MailMessage back = Parse(mail);
			Assert.Equal("Grüße", back.Subject);
			Assert.Contains("ann@example.test", back.From);
			Assert.Contains("bob@example.test", back.To);
			Assert.Contains("cy@example.test", back.Cc);
			Assert.Contains("di@example.test", back.Bcc);
			Assert.Contains("list@example.test", back.ReplyTo);
			Assert.Equal(new DateTime(2006, 1, 2, 15, 4, 5, DateTimeKind.Utc), back.GetDate().ToUniversalTime());
			Assert.Equal("1.0", back.MIMEVersion);
			Assert.NotNull(back.MessageId);
			// The library adds an X-PoweredBy header and a notice in the plain body by itself, and
			// the test expects both.
			Assert.Equal("Garvalia.Net.Mail Tryout Version", back.GetHeaderFieldBody("X-PoweredBy"));
			Assert.StartsWith("zweite Grüße", back.Body);
			Assert.Contains("Tryout Version", back.Body);
			Assert.Equal(1, PlainParts(back));
			// The parsed copy shows the plain text by default. The HTML part is reached by
			// switching DefaultTextType on the reader as well.
			back.DefaultTextType = TextType.Html;
			Assert.Equal("<b>html</b>", back.Body.TrimEnd());
		}

		[Fact]
		public void ContextSetsSenderReplyToAndSignature()
		{
			MailContext context = new MailContext();
			context.SenderAddress = "me@example.test";
			context.DisplayName = "Me";
			context.ReplyTo = "replies@example.test";
			context.AddSignature = true;
			// With AddSignature on and AddSignatureOnSending off, the test expects the signature
			// to be in the body as soon as the message is built.
			context.AddSignatureOnSending = false;
			context.SignatureText = "-- \r\nMe";
			MailContext.SetContext(context);
			Assert.Same(context, MailContext.GetContext());
			// The display name and the address are joined with no space between them.
			Assert.Equal("Me<me@example.test>", context.GetSenderAddress());

			MailMessage mail = new MailMessage(context);
			Assert.Contains("me@example.test", mail.From);
			Assert.Contains("replies@example.test", mail.ReplyTo);
			Assert.Contains("-- \r\nMe", mail.Body);
			mail.Body = "text";
			Assert.Equal(1, PlainParts(mail));

			// MailMessageEx can also add a signature explicitly, independent of the context flags.
			MailMessageEx signed = new MailMessageEx(Encoding.ASCII);
			signed.Body = "hello";
			signed.AddSignature("sig line");
			Assert.Contains("sig line", Parse(signed).Body);
		}

		[Fact]
		public void MessageIdsComeFromTheGenerator()
		{
			MailContext context = MailContext.GetContext();
			string id = context.GetMessageId();
			// Each id must be a single <local@domain> token with no further @ or angle brackets.
			Assert.Matches("^<[^@<>]+@[^@<>]+>$", id);
			Assert.NotEqual(id, context.GetMessageId());
			System.Collections.Generic.HashSet<string> ids = new System.Collections.Generic.HashSet<string>();
			// Twenty more calls must all give different ids.
			for (int i = 0; i < 20; i++)
			{
				Assert.True(ids.Add(context.GetMessageId()));
			}
			// Replacing the generator on the live context gives every new message that fixed id,
			// and Parse shows it in the written header.
			context.MessageIdGenerator = new MessageTests.FixedString("<fixed@example.test>");
			MailMessage mail = new MailMessage(Encoding.ASCII);
			mail.Body = "x";
			Assert.Equal("<fixed@example.test>", Parse(mail).MessageId);
			// A context with no SenderAddress cannot build a sender, so GetSenderAddress throws
			// MailException.
			Assert.Throws<MailException>(() => new MailContext().GetSenderAddress());
		}

		[Fact]
		public void SimpleMailAndAddresses()
		{
			MailMessageEx mail = new MailMessageEx(Encoding.ASCII);
			mail.SimpleMail("ann@example.test", "bob@example.test", "subject", "text");
			mail.AddTo("Cy", "cy@example.test");
			mail.AddCc("Di", "di@example.test");
			mail.AddBcc("", "ed@example.test");
			// AddTo and this command both append, so To holds the SimpleMail recipient, then the
			// AddTo address, and then this one at index 2.
			mail.RunCommand("AddAddress", "To", "Fay", "fay@example.test");
			mail.RunCommand("AddMailBox", "Sender", "Gus", "gus@example.test");
			// The group comes after the AddCc mailbox in Cc, so it sits at index 1 and has two
			// members.
			RFCGroup group = new RFCGroup("Team", "h@example.test, i@example.test");
			mail.AddGroup("Cc", group);

			MailMessage back = Parse(mail);
			Assert.Equal("subject", back.Subject);
			Assert.StartsWith("text", back.Body);
			RFCAddressList to = ((MIMEAddressListHeaderField)back.GetCustomHeaderField("To")).AddressList;
			Assert.Equal(3, to.Count);
			Assert.Equal("fay@example.test", to[2].MailBox.AddrSpec.Body);
			RFCAddressList cc = ((MIMEAddressListHeaderField)back.GetCustomHeaderField("Cc")).AddressList;
			Assert.Equal(2, cc[1].Group.Count);
			Assert.Contains("ed@example.test", back.Bcc);
			Assert.Contains("gus@example.test", back.Sender);

			Assert.True(mail.ValidateEmailAddress("good@example.test"));
			Assert.False(mail.ValidateEmailAddress("not an address"));
			// Passing true as the extra argument turns a failed check into an exception where the
			// method would otherwise return false.
			Assert.ThrowsAny<Exception>(() => mail.RunCommand("ValidateEmailAddress", "bad@@example", true));
		}

		[Fact]
		public void HtmlBodiesCarryTheirCharsetAndGroupMembersAreTrimmed()
		{
			MailMessageEx mail = new MailMessageEx(Encoding.UTF8);
			mail.DefaultTextType = TextType.Html;
			mail.Body = "<p>Größe</p>";
			// The member list has a space before its second address, and the parsed member must
			// carry no leading space.
			mail.AddGroup("Cc", new RFCGroup("Reviewers", "rev1@x.example, rev2@x.example"));
			MailMessage back = Parse(mail);
			back.DefaultTextType = TextType.Html;
			// The UTF-8 HTML body must decode with its own charset even though the reader was
			// created with ASCII.
			Assert.Equal("<p>Größe</p>", back.Body);
			RFCGroup group = ((MIMEAddressListHeaderField)back.GetCustomHeaderField("Cc")).AddressList[0].Group;
			Assert.Equal("rev2@x.example", group[1].AddrSpec.Body);
		}

		[Fact]
		public void BodyPartsAddGetRemove()
		{
			MailMessageEx mail = new MailMessageEx(Encoding.ASCII);
			mail.Body = "plain";
			MIMEContentMessage html = new MIMEContentMessage(Encoding.ASCII);
			html.ContentType = "text/html";
			html.Body = "<i>x</i>";
			// Adding an HTML part turns the body into a multipart/alternative that holds both
			// texts.
			mail.AddMailMessage(html);
			Assert.Equal(2, mail.GetMailMessages().Length);
			Assert.Equal("multipart/alternative", mail.MIMEMessages[0].ContentType);
			// Removing the HTML part folds the body back into a single text/plain part.
			mail.RemoveMailMessage(html);
			Assert.Single(mail.GetMailMessages());
			Assert.Equal("text/plain", mail.GetMailMessages()[0].ContentType);

			mail.AddMailMessage(html);
			MIMEMessage related = new MIMEMessage(Encoding.ASCII);
			related.SetHeaderFieldBody("Content-Type", "multipart/related", true);
			// A multipart/related child inside the alternative is a container and not a body part,
			// so the count stays at two.
			mail.MIMEMessages[0].MIMEMessages.Add(related);
			Assert.Equal(2, mail.GetMailMessages().Length);
		}

		[Fact]
		public void AttachmentsCreateAddGetRemove()
		{
			string png = Path.Combine(_Dir, "picture.png");
			File.WriteAllBytes(png, new byte[] { 137, 80, 78, 71, 0, 255 });
			// CreateAttachment must also work on a file that is read-only.
			File.SetAttributes(png, FileAttributes.ReadOnly);
			string txt = Path.Combine(_Dir, "note.txt");
			File.WriteAllText(txt, "note");

			MailMessageEx mail = new MailMessageEx(Encoding.ASCII);
			mail.Body = "see attached";
			MIMEContentMessage picture = mail.CreateAttachment(png);
			// The media type comes from the file extension.
			Assert.Equal("image/png", picture.ContentType);
			mail.AddAttachment(picture);
			MIMEContentMessage note = (MIMEContentMessage)mail.RunCommand("CreateAttachment", txt, "inline");
			Assert.Equal("inline", note.GetHeaderFieldBody("Content-Disposition"));
			mail.AddAttachment(note);
			Assert.Equal(2, mail.GetAttachments().Length);
			mail.RemoveAttachment(note);
			Assert.Single(mail.GetAttachments());

			// GetAttachments belongs to MailMessageEx, so the parsed copy is built as a
			// MailMessageEx.
			MailMessageEx back = new MailMessageEx(Encoding.ASCII);
			back.MessageSource = mail.MessageSource;
			MIMEContentMessage[] attachments = back.GetAttachments();
			Assert.Single(attachments);
			Assert.Equal(new byte[] { 137, 80, 78, 71, 0, 255 }, attachments[0].BinaryBody);
			// The filename parameter is taken from the name of the attached file.
			Assert.Equal("picture.png", attachments[0].GetHeaderFieldParameterBody("Content-Disposition", "filename"));
			Assert.StartsWith("see attached", back.Body);

			MIMEMessage nested = new MIMEMessage(Encoding.ASCII);
			nested.SetHeaderFieldBody("Content-Type", "multipart/mixed", true);
			// A nested multipart/mixed is not itself an attachment, so the count stays at one.
			mail.MIMEMessages[0].MIMEMessages.Add(nested);
			Assert.Single(mail.GetAttachments());
			// Removing the only text part leaves the attachment in the top-level multipart.
			mail.RemoveMailMessage(mail.GetMailMessages()[0]);
			Assert.True(mail.MIMEMessages[0].MIMEMessages.Contains(picture));
		}

		[Fact]
		public void MistakesAreRefused()
		{
			MailMessageEx mail = new MailMessageEx(Encoding.ASCII);
			Assert.ThrowsAny<IOException>(() => mail.CreateAttachment(Path.Combine(_Dir, "missing.bin")));
			string txt = Path.Combine(_Dir, "a.txt");
			File.WriteAllText(txt, "a");
			MIMEContentMessage attachment = mail.CreateAttachment(txt);
			// An attachment cannot be added before the message has a body. The body is set only
			// further down.
			Assert.Throws<MailException>(() => mail.AddAttachment(attachment));
			// RunCommand checks the argument types, and it refuses an unknown command name with
			// the same ArgumentException.
			Assert.Throws<ArgumentException>(() => mail.RunCommand("CreateAttachment", 42));
			Assert.Throws<ArgumentException>(() => mail.RunCommand("NoSuchCommand"));
			mail.Body = "b";
			Assert.Throws<ArgumentException>(() => mail.RunCommand("AddMailMessage", "not a part"));
		}

		/// <summary>
		/// Builds an original message and parses it back, so replies and forwards start from a
		/// parsed message, like mail that was received.
		/// </summary>
		static MailMessage Original(Encoding encoding, string body)
		{
			MailMessage original = new MailMessage(encoding);
			original.From = "ann@example.test";
			original.To = "me@example.test";
			original.Subject = "question";
			original.MessageId = "<q1@example.test>";
			original.Body = body;
			return Parse(original);
		}

		[Fact]
		public void ReplyAddressesLinksAndQuotes()
		{
			MailContext context = MailContext.GetContext();
			context.SenderAddress = "me@example.test";
			context.QuoteOriginalMessage = true;

			MailMessage source = Original(Encoding.ASCII, "line one\r\nline two");
			// A reply goes to the original From and prefixes the subject with "Re:" without a
			// space. It also uses the original Message-ID as both In-Reply-To and References.
			MailMessage reply = (MailMessage)source.RunCommand("GetReply");
			Assert.Contains("ann@example.test", reply.To);
			Assert.Equal("Re:question", reply.Subject);
			Assert.Equal("<q1@example.test>", reply.InReplyTo);
			Assert.Equal("<q1@example.test>", reply.References);
			Assert.Contains("me@example.test", reply.From);
			MailMessage back = Parse(reply);
			// With QuoteOriginalMessage, each original line is prefixed with '>'.
			Assert.Contains(">line one\r\n>line two", back.Body);
			reply.Body = "my answer";
			Assert.Equal(1, PlainParts(reply));

			// A Return-Path takes the place of From as the reply address.
			source.ReturnPath = "<bounce@example.test>";
			Assert.Contains("bounce@example.test", ((MailMessage)source.RunCommand("GetReply")).To);
			// Once Reply-To is set as well, it wins over Return-Path. References keeps the old
			// chain and appends the original Message-ID, which gives "<r0…> <q1…>".
			source.ReplyTo = "list@example.test";
			source.References = "<r0@example.test>";
			source.InReplyTo = "<r0@example.test>";
			reply = (MailMessage)source.RunCommand("GetReply");
			Assert.Contains("list@example.test", reply.To);
			Assert.Equal("<r0@example.test> <q1@example.test>", Parse(reply).References);
			Assert.Equal("<q1@example.test>", Parse(reply).InReplyTo);
		}

		/// <summary>
		/// Forwards in one of three forms, chosen by the context flags. With neither flag set, the
		/// original text is left out. QuoteOriginalMessage quotes the original line by line. With
		/// QuoteAsRFC822 also set, the original is attached whole as a message/rfc822 part, second
		/// in a multipart/mixed.
		/// </summary>
		[Fact]
		public void ForwardsInThreeForms()
		{
			MailContext context = MailContext.GetContext();
			MailMessage source = Original(Encoding.ASCII, "forward me");

			MailMessage none = (MailMessage)source.RunCommand("GetForwarding");
			Assert.Equal("Fw:question", none.Subject);
			Assert.DoesNotContain("forward me", Parse(none).Body);

			context.QuoteOriginalMessage = true;
			MailMessage quoted = (MailMessage)source.RunCommand("GetForwarding");
			Assert.Contains(">forward me", Parse(quoted).Body);

			context.QuoteAsRFC822 = true;
			MailMessage attached = (MailMessage)source.RunCommand("GetForwarding");
			MIMEMessage mixed = Parse(attached).MIMEMessages[0];
			Assert.Equal("multipart/mixed", mixed.ContentType);
			MIMEMessage rfc822 = mixed.MIMEMessages[1];
			Assert.Equal("message/rfc822", rfc822.ContentType);
			Assert.Equal("question", rfc822.MIMEMessages[0].GetHeaderFieldBody("Subject"));
		}

		[Fact]
		public void QuotesSevenBitAndBase64Bodies()
		{
			MailMessage jis = Original(Jis, "こんにちは\r\n二行目");
			// The ISO-2022-JP body is stored as 7bit, while the UTF-8 body below goes as base64.
			// Quoting must decode both before it prefixes the lines.
			Assert.Equal("7bit", ((MIMEMessage[])jis.RunCommand("GetMailMessages"))[0].ContentTransferEncoding);
			MIMEContentMessage quote = (MIMEContentMessage)jis.RunCommand("GetQuotedMessage");
			Assert.Contains(">こんにちは\r\n>二行目", quote.Body);

			MailMessage utf = Original(Encoding.UTF8, "café\r\nsecond");
			Assert.Equal("base64", ((MIMEMessage[])utf.RunCommand("GetMailMessages"))[0].ContentTransferEncoding);
			quote = (MIMEContentMessage)utf.RunCommand("GetQuotedMessage");
			Assert.Contains(">café\r\n>second", quote.Body);
			// The quote also carries a begin marker line in addition to the prefixed text.
			Assert.Contains("------ BEGIN ORIGINAL MESSAGE ------", quote.Body);
		}
	}
}
