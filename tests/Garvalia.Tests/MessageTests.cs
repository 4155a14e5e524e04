/*
 * Tests MIME parsing and composing directly on raw message bytes. It covers nested multiparts,
 * encoded words, continued RFC 2231 parameters, the three transfer encodings, typed header fields,
 * saving and loading files, pluggable content loaders and string generators, cloning, and
 * BinaryFormatter round trips. Raw builds one multipart sample that several tests share. Most
 * checks parse bytes through MessageSource, read values back, and often serialize again to show
 * that the written form parses the same. The MIMEContext is process-wide, so a test that replaces
 * it restores the previous one in a finally block.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Garvalia.Net.Mail;
using Garvalia.Net.RFC;
using Garvalia.Net.RFC.Entities;
using Garvalia.Net.RFC.MIME;
using Garvalia.Net.RFC.MIME.ContentLoader;
using Xunit;

namespace Garvalia.Tests
{
	public class MessageTests
	{
		static readonly Encoding Jis = Encoding.GetEncoding("iso-2022-jp");

		/// <summary>
		/// Builds one sample message. Its multipart/mixed root holds a multipart/alternative with
		/// quoted-printable plain and HTML texts, a base64 attachment whose filename is split over
		/// two RFC 2231 continuations, and a message/rfc822 part. The ISO-2022-JP subject is
		/// base64-encoded at run time, so the expected text in the tests is the same string that
		/// was encoded.
		/// </summary>
		static string Raw()
		{
			return
				"From: =?utf-8?q?=C3=89lise?= <elise@example.test>\r\n" +
				"To: bob@example.test\r\n" +
				"Date: Mon, 2 Jan 2006 15:04:05 -0700\r\n" +
				"Subject: =?iso-2022-jp?B?" + Convert.ToBase64String(Jis.GetBytes("件名")) + "?=\r\n" +
				"MIME-Version: 1.0\r\n" +
				"Content-Type: multipart/mixed; boundary=\"outer\"\r\n" +
				"\r\n" +
				"--outer\r\n" +
				"Content-Type: multipart/alternative; boundary=\"inner\"\r\n" +
				"\r\n" +
				"--inner\r\n" +
				"Content-Type: text/plain; charset=utf-8\r\n" +
				"Content-Transfer-Encoding: quoted-printable\r\n" +
				"\r\n" +
				"caf=C3=A9 =\r\nau lait\r\n" +
				"--inner\r\n" +
				"Content-Type: text/html; charset=utf-8\r\n" +
				"Content-Transfer-Encoding: quoted-printable\r\n" +
				"\r\n" +
				"<p>caf=C3=A9</p>\r\n" +
				"--inner--\r\n" +
				"\r\n" +
				"--outer\r\n" +
				"Content-Type: application/octet-stream\r\n" +
				"Content-Disposition: attachment;\r\n filename*0*=utf-8''r%C3%A9sum;\r\n filename*1*=%C3%A9.bin\r\n" +
				"Content-Transfer-Encoding: base64\r\n" +
				"\r\n" +
				"AAEC/w==\r\n" +
				"--outer\r\n" +
				"Content-Type: message/rfc822\r\n" +
				"\r\n" +
				"Subject: inner\r\n" +
				"Content-Type: text/plain\r\n" +
				"\r\n" +
				"hello inner\r\n" +
				"--outer--\r\n";
		}

		[Fact]
		public void ParsesMultipartMail()
		{
			MailMessage mail = new MailMessage(Encoding.ASCII);
			mail.MessageSource = Encoding.ASCII.GetBytes(Raw());
			Assert.Equal("件名", mail.Subject);
			Assert.StartsWith("Élise", mail.From);
			Assert.EndsWith("<elise@example.test>", mail.From);
			// The '=' at the end of the first quoted-printable line is a soft line break, so the
			// two lines join into one.
			Assert.StartsWith("café au lait", mail.Body);
			mail.DefaultTextType = TextType.Html;
			Assert.StartsWith("<p>café</p>", mail.Body);

			// A MailMessage keeps the root multipart at MIMEMessages[0]. Its three children are
			// the alternative, the attachment and the rfc822 part, in that order.
			MIMEMessage mixed = mail.MIMEMessages[0];
			Assert.Equal(3, mixed.MIMEMessages.Count);
			Assert.Equal(2, mixed.MIMEMessages[0].MIMEMessages.Count);
			MIMEContentMessage attachment = (MIMEContentMessage)mixed.MIMEMessages[1];
			// The filename is rebuilt by joining the two continuations and percent-decoding the
			// result as UTF-8.
			Assert.Equal("résumé.bin", attachment.GetHeaderFieldParameterBody("Content-Disposition", "filename"));
			Assert.Equal(new byte[] { 0, 1, 2, 255 }, attachment.BinaryBody);
			MIMEMessage rfc822 = mixed.MIMEMessages[2];
			// A message/rfc822 part holds the inner message as its first child.
			Assert.Equal("inner", rfc822.MIMEMessages[0].GetHeaderFieldBody("Subject"));
			Assert.StartsWith("hello inner", rfc822.MIMEMessages[0].Body);
		}

		[Fact]
		public void ComposesPartsInEachTransferEncodingAndParsesBack()
		{
			// Every child carries its own encoding. The test expects the writer to choose 7bit for
			// ASCII text, base64 for UTF-8 plain text and quoted-printable for UTF-8 HTML.
			MIMEMessage mixed = new MIMEMessage(Encoding.UTF8);
			mixed.ContentType = "multipart/mixed";
			mixed.SetHeaderFieldBody("Subject", "Grüße", true);

			MIMEContentMessage plain = new MIMEContentMessage(Encoding.ASCII);
			plain.ContentType = "text/plain";
			plain.Body = "ascii";
			MIMEContentMessage utf = new MIMEContentMessage(Encoding.UTF8);
			utf.ContentType = "text/plain";
			utf.Body = "naïve";
			MIMEContentMessage html = new MIMEContentMessage(Encoding.UTF8);
			html.ContentType = "text/html";
			html.Body = "<p>hi</p>";
			MIMEContentMessage binary = new MIMEContentMessage(Encoding.UTF8);
			binary.ContentType = "application/octet-stream";
			binary.SetHeaderFieldBody("Content-Disposition", "attachment", true);
			// A non-ASCII filename must be written in an encoded form and come back unchanged.
			binary.SetHeaderFieldParameterBody("Content-Disposition", "filename", "日本.bin", true);
			binary.BinaryBody = new byte[] { 0, 1, 2, 255 };
			foreach (MIMEMessage part in new MIMEMessage[] { plain, utf, html, binary })
			{
				mixed.MIMEMessages.Add(part);
			}

			// Unlike a MailMessage, a parsed MIMEMessage holds the children of its multipart
			// directly, four of them here.
			MIMEMessage back = new MIMEMessage(Encoding.ASCII);
			back.MessageSource = mixed.MessageSource;
			Assert.Equal("Grüße", back.GetHeaderFieldBody("Subject"));
			Assert.Equal(4, back.MIMEMessages.Count);
			Assert.Equal("7bit", back.MIMEMessages[0].ContentTransferEncoding);
			Assert.StartsWith("ascii", back.MIMEMessages[0].Body);
			Assert.Equal("base64", back.MIMEMessages[1].ContentTransferEncoding);
			Assert.StartsWith("naïve", back.MIMEMessages[1].Body);
			Assert.Equal("quoted-printable", back.MIMEMessages[2].ContentTransferEncoding);
			Assert.Equal("<p>hi</p>", back.MIMEMessages[2].Body.TrimEnd());
			Assert.Equal("日本.bin", back.MIMEMessages[3].GetHeaderFieldParameterBody("Content-Disposition", "filename"));
			Assert.Equal(new byte[] { 0, 1, 2, 255 }, ((MIMEContentMessage)back.MIMEMessages[3]).BinaryBody);
		}

		/// <summary>
		/// The encoded word uses a lower-case q. The name parameter is split into two
		/// percent-encoded continuations, and the "%20" at the start of the second one becomes the
		/// space in the joined name. Writing and parsing the message again must keep the joined
		/// value.
		/// </summary>
		[Fact]
		public void EncodedWordsWithLowerCaseQAndContinuedParametersRoundTrip()
		{
			MIMEMessage message = new MIMEMessage(Encoding.ASCII);
			message.MessageSource = Encoding.ASCII.GetBytes(
				"Subject: =?utf-8?q?caf=C3=A9?=\r\n" +
				"Content-Type: application/octet-stream;\r\n name*0*=utf-8''caf%C3%A9;\r\n name*1*=%20menu.txt\r\n\r\nx");
			Assert.Equal("café", message.GetHeaderFieldBody("Subject"));
			Assert.Equal("café menu.txt", message.GetHeaderFieldParameterBody("Content-Type", "name"));
			MIMEMessage back = new MIMEMessage(Encoding.ASCII);
			back.MessageSource = message.MessageSource;
			Assert.Equal("café menu.txt", back.GetHeaderFieldParameterBody("Content-Type", "name"));
		}

		[Fact]
		public void HeaderFieldsAndTypedValues()
		{
			MailMessage mail = new MailMessage(Encoding.ASCII);
			mail.MessageSource = Encoding.ASCII.GetBytes(
				"From: Ann <ann@example.test>, bo@example.test\r\n" +
				"To: Team: c@example.test, d@example.test;, e@example.test\r\n" +
				"X-Mailer: tool 1.0\r\n" +
				"Message-ID: <m1@example.test>\r\n" +
				"References: <r1@example.test> <r2@example.test>\r\n" +
				"Date: Mon, 2 Jan 2006 15:04:05 -0700\r\n" +
				"Content-Type: text/plain; charset=us-ascii\r\n\r\nbody\r\n");

			// GetCustomHeaderField returns a typed field, and here From parses as a list of two
			// mailboxes.
			RFCMailBoxList from = ((MIMEMailBoxListHeaderField)mail.GetCustomHeaderField("From")).MailBoxList;
			Assert.Equal(2, from.Count);
			Assert.Equal("ann@example.test", from[0].AddrSpec.Body);
			// To holds a group with two members and then one mailbox, so the list has two entries.
			RFCAddressList to = ((MIMEAddressListHeaderField)mail.GetCustomHeaderField("To")).AddressList;
			Assert.Equal(2, to.Count);
			Assert.Equal(2, to[0].Group.Count);
			Assert.Equal("e@example.test", to[1].MailBox.AddrSpec.Body);
			RFCMsgIdList references = ((RFCMsgIdListHeaderField)mail.GetCustomHeaderField("References")).MsgIdList;
			Assert.Equal(2, references.Count);
			Assert.Equal("<r2@example.test>", Encoding.ASCII.GetString(references[1].MsgIdSource));
			Assert.Equal("<m1@example.test>", mail.MessageId);
			// A -0700 offset adds seven hours, so 15:04:05 local time becomes 22:04:05 UTC.
			Assert.Equal(new DateTime(2006, 1, 2, 22, 4, 5, DateTimeKind.Utc), mail.GetDate().ToUniversalTime());

			string read = mail.To + mail.GetHeaderFieldBody("X-Mailer");
			// Setting To rewrites it as addresses in angle brackets, one per folded line, as the
			// Contains check below expects.
			mail.To = "p@q.com, r@s.com";
			mail.SetHeaderFieldBody("X-Mailer", "tool 2.0", true);
			mail.AddHeaderField(mail.CreateHeaderField("X-Extra", "yes"));
			mail.EraceHeaderField("References");
			// A Date that cannot be parsed makes GetDate return DateTime.MinValue instead of
			// throwing.
			mail.Date = "soon";
			Assert.Equal(DateTime.MinValue, mail.GetDate());
			mail.Cc = "c@example.test";
			((MIMEAddressListHeaderField)mail.GetCustomHeaderField("Cc")).Body = "";
			string source = Encoding.ASCII.GetString(mail.MessageSource);
			Assert.Contains("To: <p@q.com>,\r\n <r@s.com>\r\n", source);
			Assert.DoesNotContain("c@example.test", source);
			Assert.Contains("X-Mailer: tool 2.0\r\n", source);
			Assert.Contains("X-Extra: yes\r\n", source);
			Assert.DoesNotContain("References", source);

			// The last field has no trailing CRLF and is still read as a field.
			RFCHeaderField[] fields = RFCHeaderField.FromBytes(Encoding.ASCII.GetBytes("Subject: hi\r\nX-A: 1"), Encoding.ASCII);
			Assert.Equal(2, fields.Length);
			Assert.Equal("1", fields[1].Body);

			MIMEMessage part = new MIMEMessage(Encoding.ASCII);
			part.ContentType = "text/plain";
			part.SetHeaderFieldParameterBody("Content-Type", "format", "flowed", true);
			Assert.Equal("flowed", part.GetHeaderFieldParameterBody("Content-Type", "format"));
		}

		[Fact]
		public void ReadsFoldsQuotedCommasAndUnderscoresOfOtherMailers()
		{
			MailMessage mail = new MailMessage(Encoding.ASCII);
			mail.MessageSource = Encoding.ASCII.GetBytes(
				"From: \"Lee, Kim\" <kim@example.net>\r\n" +
				"To: \"Lee, Kim\" <kim@example.net>,\r\n\tops@example.net\r\n" +
				"Cc: \"Ops: night\" <ops@example.net>\r\n" +
				"Subject: Minutes of the budget\r\n meeting in March\r\n" +
				"Date: Tue, 3 Mar 2026\r\n 10:20:30 +0900\r\n" +
				"Content-Type: text/plain; charset=us-ascii\r\n" +
				"Content-Disposition: inline; filename*=UTF-8''%E5%A0%B1_v2.pdf\r\n" +
				"Content-Transfer-Encoding: quoted-printable\r\n\r\n" +
				"see file_name.txt and a=3Db\r\n");

			Assert.Single(((MIMEMailBoxListHeaderField)mail.GetCustomHeaderField("From")).MailBoxList);
			RFCAddressList to = ((MIMEAddressListHeaderField)mail.GetCustomHeaderField("To")).AddressList;
			Assert.Equal(2, to.Count);
			Assert.Equal("kim@example.net", to[0].MailBox.AddrSpec.Body);
			Assert.Equal("ops@example.net", to[1].MailBox.AddrSpec.Body);
			Assert.Equal("ops@example.net", ((MIMEAddressListHeaderField)mail.GetCustomHeaderField("Cc")).AddressList[0].MailBox.AddrSpec.Body);
			Assert.Equal("報_v2.pdf", mail.MIMEMessages[0].GetHeaderFieldParameterBody("Content-Disposition", "filename"));
			Assert.Equal("Minutes of the budget meeting in March", mail.Subject);
			Assert.Equal(new DateTime(2026, 3, 3, 1, 20, 30, DateTimeKind.Utc), mail.GetDate().ToUniversalTime());
			Assert.StartsWith("see file_name.txt and a=b", mail.Body);
		}

		[Fact]
		public void NewSourcesReplaceWhatWasParsedBefore()
		{
			MailMessage mail = new MailMessage(Encoding.ASCII);
			mail.MessageSource = Encoding.ASCII.GetBytes("Subject: first\r\nTo: a@b.test\r\n\r\nbody\r\n");
			// HeaderSource replaces only the header block, and it reads back exactly as it was
			// set.
			mail.HeaderSource = Encoding.ASCII.GetBytes("Subject: second\r\n");
			Assert.Equal("Subject: second\r\n", Encoding.ASCII.GetString(mail.HeaderSource));
			// A new MessageSource discards the earlier parts, and the single body gives one part.
			mail.MessageSource = Encoding.ASCII.GetBytes("Subject: third\r\n\r\nnew body\r\n");
			Assert.Single(mail.MIMEMessages);

			RFCMailBoxList boxes = new RFCMailBoxList(Encoding.ASCII);
			boxes.MailBoxListSource = Encoding.ASCII.GetBytes("a@b.test");
			// Assigning the source a second time replaces the list instead of adding to it.
			boxes.MailBoxListSource = Encoding.ASCII.GetBytes("c@d.test");
			Assert.Single(boxes);

			RFCAddressListHeaderField to = new RFCAddressListHeaderField(new RFCHeaderField("To", "a@b.test", Encoding.ASCII));
			// An empty body leaves no parsed list, so AddressList, and MsgIdList below, become
			// null.
			to.Body = "";
			Assert.Null(to.AddressList);
			RFCMsgIdListHeaderField references = new RFCMsgIdListHeaderField(new RFCHeaderField("References", "<r1@b.test>", Encoding.ASCII));
			references.Body = "";
			Assert.Null(references.MsgIdList);
		}

		[Fact]
		public void SavesAndLoadsFiles()
		{
			string dir = Path.Combine(Path.GetTempPath(), "garvalia-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				MailMessage mail = new MailMessage(Encoding.ASCII);
				mail.MessageSource = Encoding.ASCII.GetBytes(Raw());
				string eml = Path.Combine(dir, "mail.eml");
				mail.RunCommand("SaveToFile", eml);
				// The saved file is made read-only, and loading it must still work, because
				// loading only reads.
				File.SetAttributes(eml, FileAttributes.ReadOnly);
				MailMessage loaded = new MailMessage(Encoding.ASCII);
				loaded.RunCommand("LoadFromFile", eml);
				Assert.Equal("件名", loaded.Subject);

				// The attachment is the second child of the root multipart.
				MIMEMessage attachment = loaded.MIMEMessages[0].MIMEMessages[1];
				string bin = Path.Combine(dir, "a.bin");
				// SaveBinaryBody writes the decoded bytes. SaveMessageBody below writes the body
				// text as it stands in the source, which is still base64.
				attachment.RunCommand("SaveBinaryBody", bin);
				Assert.Equal(new byte[] { 0, 1, 2, 255 }, File.ReadAllBytes(bin));
				string body = Path.Combine(dir, "a.txt");
				attachment.RunCommand("SaveMessageBody", body);
				Assert.Equal("AAEC/w==", File.ReadAllText(body).Trim());
			}
			finally
			{
				// Read-only attributes are cleared first so that the recursive delete also
				// succeeds on Windows.
				foreach (string file in Directory.GetFiles(dir))
				{
					File.SetAttributes(file, FileAttributes.Normal);
				}
				Directory.Delete(dir, true);
			}
		}

		/// <summary>
		/// The lookup ignores the case of the extension and falls back to application/octet-stream
		/// when the extension is unknown.
		/// </summary>
		[Fact]
		public void MediaTypesFromExtensions()
		{
			MIMEMessage message = new MIMEMessage(Encoding.ASCII);
			Assert.Equal("image/png", message.RunCommand("GetMIMEType", ".png"));
			Assert.Equal("message/rfc822", message.RunCommand("GetMIMEType", ".eml"));
			Assert.Equal("application/octet-stream", message.RunCommand("GetMIMEType", ".nope"));
			Assert.Equal("image/jpeg", message.RunCommand("GetMIMEType", ".JPG"));
		}

		/// <summary>
		/// A content loader that accepts only text/x-upper parts. Loadable checks the content type
		/// of the message, and LoadToContent replaces the raw body bytes with their upper-case
		/// ASCII form.
		/// </summary>
		[Serializable]
		class UpperLoader : DefaultMIMEContentLoader
		{
			public override bool Loadable
			{
				get { return Message.ContentType == "text/x-upper"; }
			}

			public override byte[] LoadToContent(byte[] source)
			{
				return Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(source).ToUpper());
			}
		}

		/// <summary>
		/// Returns the same string on every call and ignores the seed. Tests use it where they need
		/// a predictable boundary or message id.
		/// </summary>
		public class FixedString : MIMEContext.IStringGenerator
		{
			readonly string _Value;

			public FixedString(string value)
			{
				_Value = value;
			}

			public string Create(object seed)
			{
				return _Value;
			}
		}

		[Fact]
		public void CustomContentLoaderAndBoundaryGenerator()
		{
			MIMEMessage upper = new MIMEMessage(Encoding.ASCII);
			// The loader is registered before the source is set, so it is available while the
			// source is parsed.
			upper.AddCustomContentLoader(new UpperLoader());
			upper.MessageSource = Encoding.ASCII.GetBytes("Content-Type: text/x-upper\r\n\r\nshout");
			Assert.Equal("SHOUT", upper.Body);

			// The context is shared by the whole process, so the current one is saved here and put
			// back in the finally block.
			MIMEContext saved = MIMEContext.GetContext();
			MIMEContext context = new MIMEContext();
			context.BoundaryGenerator = new FixedString("fixed-boundary");
			MIMEContext.SetContext(context);
			try
			{
				MIMEMessage mixed = new MIMEMessage(Encoding.ASCII);
				// Making the message multipart fills in the boundary parameter from the context's
				// generator.
				mixed.ContentType = "multipart/mixed";
				Assert.Equal("fixed-boundary", mixed.GetHeaderFieldParameterBody("Content-Type", "boundary"));
			}
			finally
			{
				MIMEContext.SetContext(saved);
			}
		}

		/// <summary>
		/// A parsed message must keep its header text, decoded body and attachment bytes through
		/// BinaryFormatter. The second half checks that a subclass of RFCStateableClient keeps its
		/// Host and the states added to it.
		/// </summary>
		[Fact]
		public void SurvivesBinaryFormatter()
		{
			MailMessage mail = new MailMessage(Encoding.ASCII);
			mail.MessageSource = Encoding.ASCII.GetBytes(Raw());
			BinaryFormatter formatter = new BinaryFormatter();
			using (MemoryStream stream = new MemoryStream())
			{
				formatter.Serialize(stream, mail);
				stream.Position = 0;
				MailMessage back = (MailMessage)formatter.Deserialize(stream);
				Assert.Equal("件名", back.Subject);
				// Date comes back as the original header string and not in a reformatted form.
				Assert.Equal("Mon, 2 Jan 2006 15:04:05 -0700", back.Date);
				Assert.StartsWith("café au lait", back.Body);
				Assert.Equal(new byte[] { 0, 1, 2, 255 }, ((MIMEContentMessage)back.MIMEMessages[0].MIMEMessages[1]).BinaryBody);
			}
			using (MemoryStream stream = new MemoryStream())
			{
				StateClient client = new StateClient();
				client.Host = "mail.example.test";
				client.AddState(new Garvalia.State("mode", "a"));
				formatter.Serialize(stream, client);
				stream.Position = 0;
				StateClient back = (StateClient)formatter.Deserialize(stream);
				Assert.Equal("mail.example.test", back.Host);
				Assert.Single(back.GetStates());
			}
		}

		/// <summary>
		/// The protected constructor has the signature that BinaryFormatter calls when it restores
		/// an ISerializable type. It hands the data to the base class so that Host and the states
		/// come back.
		/// </summary>
		[Serializable]
		class StateClient : RFCStateableClient
		{
			public StateClient()
			{
			}

			protected StateClient(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
			{
			}
		}

		/// <summary>
		/// Typed fields such as Message-ID, References and Date must come back parsed, and the
		/// collection must still hold its second, empty message.
		/// </summary>
		[Fact]
		public void MessageIdsDatesAndMailCollectionsSurviveBinaryFormatter()
		{
			MailMessage mail = new MailMessage(Encoding.ASCII);
			mail.MessageSource = Encoding.ASCII.GetBytes(
				"Message-ID: <m1@example.test>\r\n" +
				"References: <r1@example.test> <r2@example.test>\r\n" +
				"Date: Mon, 2 Jan 2006 15:04:05 -0700\r\n" +
				"Content-Type: text/plain\r\n\r\nbody\r\n");
			MailMessageCollection mails = new MailMessageCollection();
			mails.Add(mail);
			mails.Add(new MailMessage(Encoding.ASCII));
			BinaryFormatter formatter = new BinaryFormatter();
			using (MemoryStream stream = new MemoryStream())
			{
				formatter.Serialize(stream, mails);
				stream.Position = 0;
				MailMessageCollection back = (MailMessageCollection)formatter.Deserialize(stream);
				Assert.Equal(2, back.Count);
				Assert.Equal("<m1@example.test>", back[0].MessageId);
				Assert.Equal("<r1@example.test> <r2@example.test>", back[0].GetHeaderFieldBody("References"));
				Assert.Equal(new DateTime(2006, 1, 2, 22, 4, 5, DateTimeKind.Utc), back[0].GetDate().ToUniversalTime());
			}
		}

		[Fact]
		public void CopiesEveryKindOfMessage()
		{
			MIMEMessage mime = new MIMEMessage(Encoding.ASCII);
			mime.MessageSource = Encoding.ASCII.GetBytes(Raw());
			// Clone keeps the runtime type and copies the child parts instead of sharing them.
			MIMEMessage copy = (MIMEMessage)((ICloneable)mime).Clone();
			Assert.IsType<MIMEMessage>(copy);
			Assert.Equal(mime.MIMEMessages.Count, copy.MIMEMessages.Count);
			Assert.NotSame(mime.MIMEMessages[0], copy.MIMEMessages[0]);
			// For a MIMEMessage the attachment is a direct child at index 1, unlike the
			// MailMessage layout in ParsesMultipartMail.
			MIMEContentMessage attachment = (MIMEContentMessage)((ICloneable)mime.MIMEMessages[1]).Clone();
			Assert.Equal(new byte[] { 0, 1, 2, 255 }, attachment.BinaryBody);

			MailMessageEx mail = new MailMessageEx(Encoding.ASCII);
			mail.MessageSource = Encoding.ASCII.GetBytes(Raw());
			// The clone of a MailMessageEx is still a MailMessageEx and keeps the decoded subject
			// and body.
			MailMessageEx mailCopy = (MailMessageEx)((ICloneable)mail).Clone();
			Assert.Equal("件名", mailCopy.Subject);
			Assert.StartsWith("café au lait", mailCopy.Body);
		}

		[Fact]
		public void RefusesEmptyContentTypeAndLongBoundary()
		{
			MIMEMessage message = new MIMEMessage(Encoding.ASCII);
			// An empty Content-Type is refused as soon as it is assigned.
			Assert.Throws<MIMEException>(() => message.ContentType = "");
			MIMEMessage mixed = new MIMEMessage(Encoding.ASCII);
			// RFC 2046 allows a boundary of at most 70 characters, so one of 71 is rejected while
			// parsing.
			Assert.Throws<MIMEException>(() => mixed.MessageSource = Encoding.ASCII.GetBytes(
				"Content-Type: multipart/mixed; boundary=" + new string('b', 71) + "\r\n\r\n--x--\r\n"));
		}
	}
}
