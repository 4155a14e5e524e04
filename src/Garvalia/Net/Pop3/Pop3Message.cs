/*
 * Holds the POP3 request and response messages. Pop3Request holds one command line and serializes
 * it as the ASCII command bytes followed by the base message source. Its CreateResponse pairs it
 * with a new Pop3Response. Pop3Response parses a reply according to the command of its
 * LastRequest, which must be set before parsing. An "-ERR" reply throws. RETR and TOP replies
 * become a MailMessage. LIST and UIDL replies become the List or Uidl entries. Any other reply
 * keeps only its status line.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

using Garvalia;
using Garvalia.Net.RFC;

namespace Garvalia.Net.Pop3
{
#region Pop3Request
	[Serializable()]
	public class Pop3Request : RFCMessage, IRequestMessage, ISerializable
	{
		public Pop3Request(string command) : base(Encoding.ASCII)
		{
			this._Command = command;
		}

		protected Pop3Request(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			this._Command = info.GetString("Command");
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("Command", _Command);
		}

		private string _Command = string.Empty;
		public string Command
		{
			get{ return _Command; }
		}

		protected override byte[] ToMessageSource()
		{
			using (ByteBuffer buffer = new ByteBuffer())
			{
				buffer.Write(Encoding.ASCII.GetBytes(this._Command));
				// The command text comes before whatever the base message serializes.
				buffer.Write(base.ToMessageSource());
				return buffer.ReadAll();
			}
		}

		public IResponseMessage CreateResponse()
		{
			return new Pop3Response();
		}

		public override string ToString()
		{
			return _Command;
		}
	}
#endregion
#region Pop3Response
	[Serializable()]
	public class Pop3Response : RFCMessage, IResponseMessage, ISerializable
	{
		public Pop3Response() : base(Encoding.ASCII) {}

		protected Pop3Response(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			this._Status = (byte[])info.GetValue("Status", typeof(byte[]));
			this._LastRequest = (IRequestMessage)info.GetValue("LastRequest", typeof(Pop3Request));
			this._MailMessage = (Mail.MailMessage)info.GetValue("MailMessage", typeof(Mail.MailMessage));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("Status", _Status, typeof(byte[]));
			info.AddValue("LastRequest", _LastRequest, typeof(Pop3Request));
			info.AddValue("MailMessage", _MailMessage, typeof(Mail.MailMessage));
		}

		#region fields and properties
		private byte[] _Status = null;

		private IRequestMessage _LastRequest = null;
		public IRequestMessage LastRequest
		{
			get{ return _LastRequest; }
			set{ _LastRequest = value; }
		}

		private Mail.MailMessage _MailMessage = null;
		public Mail.MailMessage MailMessage
		{
			get{ return _MailMessage; }
		}

		public string Status
		{
			// After a multi-line LIST or UIDL reply this decodes the whole reply, not only its
			// first line.
			get{ return Encoding.ASCII.GetString(_Status);}
		}
		#endregion

		protected override void FromMessageSource(byte[] source)
		{
			byte[] negative = Encoding.ASCII.GetBytes("-ERR");
			byte[] endSign = new byte[]{Ascii.CR, Ascii.LF, Ascii.Period, Ascii.CR, Ascii.LF};
			// If LastRequest is not a Pop3Request, nothing is parsed and _Status stays null.
			Pop3Request request = LastRequest as Pop3Request;
			if(request != null)
			{
				using(ByteBuffer buf = new RFCByteBuffer(source))
				{
					string lowerCommand = request.Command.ToLower();
					if(buf.StartsWith(negative))
					{
						throw new Pop3Exception(Encoding.ASCII.GetString(buf.ReadLine()));
					}
					else if (lowerCommand.StartsWith("retr") || lowerCommand.StartsWith("top"))
					{
						_Status = buf.ReadLine();
						// Reads all but the last three bytes. This keeps the CRLF that ends the
						// final body line and drops the "." CRLF after it. For example, a
						// remainder of "a\r\n.\r\n" (6 bytes) yields "a\r\n".
						byte[] byteMessageSource = buf.Read(buf.RemainBytes - (endSign.Length - 2));
						// A line that starts with "." came with a second one (RFC 1939 3): drop it.
						using (ByteBuffer unstuffed = new ByteBuffer())
						{
							// A period is dropped only at offset 0 or right after LF. For example,
							// "..x" becomes ".x", because the second period follows a period, not
							// LF.
							for (int n = 0; n < byteMessageSource.Length; n++)
							{
								if (byteMessageSource[n] != Ascii.Period || (n > 0 && byteMessageSource[n - 1] != Ascii.LF))
								{
									unstuffed.Write(byteMessageSource[n]);
								}
							}
							byteMessageSource = unstuffed.ReadAll();
						}
						base.FromMessageSource(byteMessageSource);
						// The charset is taken from the parsed Content-Type header, and it sets
						// the encoding of the MailMessage.
						string charset = GetHeaderFieldParameterBody("Content-Type", "charset");
						// Falls back to ASCII when Content-Type carries no charset, or one the
						// runtime does not know.
						Encoding encoding = Encoding.ASCII;
						try
						{
							if (charset != null) encoding = Encoding.GetEncoding(charset);
						}
						catch (ArgumentException)
						{
						}
						_MailMessage = new Mail.MailMessage(encoding);
						// The MailMessage gets the unstuffed bytes, with the status line and
						// terminator removed.
						_MailMessage.MessageSource = byteMessageSource;
					}
					else if(lowerCommand.StartsWith("list") || lowerCommand.StartsWith("uidl"))
					{
						// The "Scan" flag is set by Pop3Client when it saw a single-line reply to
						// LIST or UIDL with an argument. Only the status line is kept in that
						// case.
						if(true.Equals(request.GetProperty("Scan")))
						{
							_Status = buf.ReadLine();
							return;
						}
						else
						{
							// Keeps the whole multi-line reply minus the final "." CRLF. The loop
							// then skips the first line, which is the status, and keeps each later
							// line as one entry. For example, "+OK\r\n1 120\r\n2 200\r\n.\r\n"
							// gives two entries.
							_Status = buf.Read(buf.RemainBytes - (endSign.Length - 2));
						}
						System.Collections.IList entries = new System.Collections.ArrayList();
						using (ByteBuffer tmpBuf = new ByteBuffer(_Status))
						{
							bool first = true;
							byte[] line = null;
							while((line = tmpBuf.ReadLine()) != null)
							{
								if(first == false)
									entries.Add(base.Encoding.GetString(line));
								first = false;
							}
						}
						// With no entries, the List or Uidl property is not set at all.
						if(entries.Count > 0)
						{
							if(lowerCommand.StartsWith("list"))
								base.SetProperty("List", entries);
							else if (lowerCommand.StartsWith("uidl"))
								base.SetProperty("Uidl", entries);
						}
					}
					else
					{
						_Status = buf.ReadLine();
					}
				}
			}
		}

		public System.Collections.IList List
		{
			get
			{
				return (System.Collections.IList)GetProperty("List");
			}
		}

		public System.Collections.IList Uidl
		{
			get
			{
				return (System.Collections.IList)GetProperty("Uidl");
			}
		}

		#region ToString
		public override string ToString()
		{
			return Status + "\r\n" + base.ToString();
		}
		#endregion
	}
#endregion
}
