/*
 * Checks that a raw multipart mail parses into headers, a date and two parts, and that composing
 * and parsing it again keeps them. Also checks that RFCDateTime reads its date forms and zones and
 * rejects bad ones, and that parameter values with a space or special get quotes.
 */
using System;
using System.Text;
using Garvalia.Net.RFC;
using Garvalia.Net.RFC.MIME;
using Garvalia.Net.RFC.Entities;
using Xunit;

namespace Garvalia.Tests
{
	public class BuildTests
	{
		/// <summary>
		/// The To header is folded onto a second line, the Date carries a zone comment, and the
		/// second part's base64 body is the four bytes asserted below.
		/// </summary>
		const string Raw =
			"From: Alice <alice@example.test>\r\n" +
			"To: bob@example.test,\r\n carol@example.test\r\n" +
			"Date: Fri, 21 Nov 1997 09:55:06 -0600 (CST)\r\n" +
			"Message-ID: <1234@local.machine.example>\r\n" +
			"Subject: Saying Hello\r\n" +
			"MIME-Version: 1.0\r\n" +
			"Content-Type: multipart/mixed; boundary=\"XYZ\"\r\n" +
			"\r\n" +
			"--XYZ\r\n" +
			"Content-Type: text/plain; charset=us-ascii\r\n" +
			"Content-Transfer-Encoding: 7bit\r\n" +
			"\r\n" +
			"This is a message just to say hello.\r\n" +
			"--XYZ\r\n" +
			"Content-Type: application/octet-stream\r\n" +
			"Content-Transfer-Encoding: base64\r\n" +
			"Content-ID: <part2@local.machine.example>\r\n" +
			"Content-Description: the data, (not a comment)\r\n" +
			"\r\n" +
			"AAECAw==\r\n" +
			"--XYZ--\r\n";

		[Fact]
		public void ParsesAndComposesRawMessage()
		{
			MIMEMessage mail = new MIMEMessage(Encoding.ASCII);
			mail.MessageSource = Encoding.ASCII.GetBytes(Raw);
			Assert.Equal("Saying Hello", mail.GetHeaderFieldBody("Subject"));
			Assert.Contains("carol@example.test", mail.GetHeaderFieldBody("To"));
			RFCDateTime date = ((RFCDateTimeHeaderField)mail.GetCustomHeaderField("Date")).RFCDateTime;
			// At -0600, ParseZone gives offset -360, so AddMinutes(360) turns 09:55:06 into
			// 15:55:06 UTC.
			Assert.Equal(new DateTime(1997, 11, 21, 15, 55, 6, DateTimeKind.Utc), date.ToDateTime().ToUniversalTime());
			Assert.Equal("<1234@local.machine.example>", mail.GetHeaderFieldBody("Message-ID"));
			Assert.Equal(2, mail.MIMEMessages.Count);
			MIMEMessage text = mail.MIMEMessages[0];
			Assert.Equal("us-ascii", text.GetHeaderFieldParameterBody("Content-Type", "charset"));
			Assert.Equal("7bit", text.ContentTransferEncoding);
			MIMEMessage data = mail.MIMEMessages[1];
			Assert.IsType<ContentIdHeaderField>(data.GetCustomHeaderField("Content-ID"));
			Assert.Equal("<part2@local.machine.example>", data.ContentId);
			// The parentheses survive because Content-Description is unstructured, so its text is
			// not read as a comment.
			Assert.Equal("the data, (not a comment)", data.ContentDescription);
			Assert.Equal(new byte[] { 0, 1, 2, 3 }, ((MIMEContentMessage)data).BinaryBody);

			MIMEMessage again = new MIMEMessage(Encoding.ASCII);
			// Parsing the composed MessageSource again checks that composing keeps the folded To
			// header and the base64 part.
			again.MessageSource = mail.MessageSource;
			Assert.Equal("Saying Hello", again.GetHeaderFieldBody("Subject"));
			Assert.Contains("carol@example.test", again.GetHeaderFieldBody("To"));
			Assert.Equal(2, again.MIMEMessages.Count);
			Assert.Equal(new byte[] { 0, 1, 2, 3 }, ((MIMEContentMessage)again.MIMEMessages[1]).BinaryBody);
		}

		/// <summary>
		/// ToDateTime returns local time, so the result is turned back into UTC; a failed parse
		/// fails the assertion with the input text as its message.
		/// </summary>
		static DateTime Utc(string text)
		{
			RFCDateTime date = new RFCDateTime(text);
			Assert.True(date.IsInitialized(), text);
			return date.ToDateTime().ToUniversalTime();
		}

		[Fact]
		public void DateFormsAndZones()
		{
			DateTime expected = new DateTime(2003, 7, 1, 10, 52, 37, DateTimeKind.Utc);
			Assert.Equal(expected, Utc("Tue, 1 Jul 2003 10:52:37 +0000"));
			// The two-digit year 03 is below 50, so it becomes 2003; 12:52:37 at +0200 minus 120
			// minutes is 10:52:37.
			Assert.Equal(expected, Utc("1 Jul 03 12:52:37 +0200"));
			// EDT is index 1 in the zone list: (0 + 5 - 1) * -60 = -240, so 06:52:37 plus four
			// hours.
			Assert.Equal(expected, Utc("Tue, 01 Jul 2003 06:52:37 EDT"));
			// The fold and the (Pacific) comment are removed before splitting; PDT, index 7, gives
			// (3 + 5 - 1) * -60 = -420.
			Assert.Equal(expected, Utc("Tue,\r\n 1 Jul 2003 03:52:37 PDT (Pacific)"));
			Assert.Equal(expected, Utc("1 Jul 2003 10:52:37 GMT"));
			// 99 is not below 50, so the year is 1999; the missing seconds stay 0, and UT, a name
			// outside the list, counts as zero offset.
			Assert.Equal(new DateTime(1999, 12, 31, 23, 59, 0, DateTimeKind.Utc), Utc("31 Dec 99 23:59 UT"));

			// "yesterday" is skipped as a weekday and leaves too few tokens; day 32 makes the
			// DateTime constructor throw, which is caught; Foo is not among the month names.
			Assert.False(new RFCDateTime("yesterday").IsInitialized());
			Assert.False(new RFCDateTime("32 Jan 2003 10:00 +0000").IsInitialized());
			Assert.False(new RFCDateTime("1 Foo 2003 10:00 +0000").IsInitialized());
			MIMEMessage mail = new MIMEMessage(Encoding.ASCII);
			// A Date body that does not parse stays readable as text, while the field's
			// RFCDateTime is expected to be null.
			mail.MessageSource = Encoding.ASCII.GetBytes("Date: soon\r\n\r\nx");
			Assert.Equal("soon", mail.GetHeaderFieldBody("Date"));
			Assert.Null(((RFCDateTimeHeaderField)mail.GetCustomHeaderField("Date")).RFCDateTime);
		}

		[Fact]
		public void ParameterWithSpaceOrSpecialIsQuoted()
		{
			MIMEMessage part = new MIMEMessage(Encoding.ASCII);
			part.ContentType = "application/octet-stream";
			// The space and the at sign each force quotes when written; a plain token does not,
			// and parsing again removes the quotes.
			part.SetHeaderFieldParameterBody("Content-Type", "name", "a b.txt", true);
			part.SetHeaderFieldParameterBody("Content-Type", "x-id", "c@d", true);
			part.SetHeaderFieldParameterBody("Content-Type", "plain", "abc", true);
			string header = Encoding.ASCII.GetString(part.HeaderSource);
			Assert.Contains("name=\"a b.txt\"", header);
			Assert.Contains("x-id=\"c@d\"", header);
			Assert.Contains("plain=abc", header);
			MIMEMessage again = new MIMEMessage(Encoding.ASCII);
			again.MessageSource = part.MessageSource;
			Assert.Equal("a b.txt", again.GetHeaderFieldParameterBody("Content-Type", "name"));
		}
	}
}
