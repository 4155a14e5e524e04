/*
 * Turns text into MIME encoded words shaped =?charset?B?payload?= or =?charset?Q?payload?=, and
 * turns such words back into bytes. Encode reads the input with the current Encoding and copies
 * printable ASCII through as it is. It gathers each run of other characters and wraps the run
 * through EncodeCore, and it can fold lines to respect maxLength. Decode finds each =? word and
 * passes it to DecodeCore. DecodeCore overwrites this instance's Encoding and MIMEEncoding with
 * the word's charset and tag, so a shared instance changes settings after decoding.
 */
using System;
using Garvalia;
using Garvalia.Transform;

namespace Garvalia.Net.RFC.MIME
{
	public class MIMETransform : ITransform
	{
		/// <summary>
		/// The constructor overwrites this value, and DecodeCore replaces it with the charset named
		/// in each decoded word.
		/// </summary>
		private System.Text.Encoding _Encoding = System.Text.Encoding.GetEncoding("iso-2022-jp");
		private MIMEEncoding _MIMEEncoding = MIMEEncoding.Base64;
		/// <summary>
		/// Decode sets this to true when it finds an encoded word, and nothing here resets it to
		/// false.
		/// </summary>
		private bool _Encoded = false;

		public MIMETransform(System.Text.Encoding encoding)
		{
			if (encoding == null)
				throw new ArgumentException(Garvalia.StringProvider.GetString("5040110003"), "encoding");

			_Encoding = encoding;
		}

		/// <summary>
		/// Each call builds a new transform from the current MIMEEncoding. Quoted-printable is
		/// created with SafeMode on.
		/// </summary>
		private ITransform GetTransform()
		{
			switch (_MIMEEncoding)
			{
				case MIMEEncoding.Base64:
					return new Base64Transform();

				case MIMEEncoding.QuotedPrintable:
					return new QuotedPrintableTransform() { SafeMode = true };

				default:
					return new Base64Transform();
			}
		}

		private static bool IsAscii(char c)
		{
			if ('\x0' <= c && c <= '\x7f')
				return true;

			return false;
		}

		private static bool IsAscii(string s)
		{
			foreach (char c in s)
			{
				if (!IsAscii(c))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Null or empty input never needs encoding; otherwise any char above 0x7F requires it,
		/// e.g. "abc" gives false and "é" gives true.
		/// </summary>
		public static bool MustEncode(string value)
		{
			if (value == null || value.Length == 0)
				return false;

			return !IsAscii(value);
		}


		public bool Encoded
		{
			get { return _Encoded; }
		}

		public System.Text.Encoding Encoding
		{
			get { return _Encoding; }
			set { _Encoding = value; }
		}

		public MIMEEncoding MIMEEncoding
		{
			get { return _MIMEEncoding; }
			set { _MIMEEncoding = value; }
		}

		private bool CanPrint(char c)
		{
			if (!IsAscii(c))
				return false;

			return CanPrint((byte)c);
		}

		/// <summary>
		/// Control bytes, DEL and space all count as unprintable, so spaces next to non-ASCII text
		/// end up inside encoded words.
		/// </summary>
		private bool CanPrint(byte b)
		{
			// CTL
			if (b <= '\x1f' || b == '\x7f')
				return false;

			if (b == Ascii.SP)
				return false;

			return true;
		}

		public byte[] Encode(byte[] value, int maxLength)
		{
			string s = _Encoding.GetString(value);
			System.Collections.Queue chars = new System.Collections.Queue(s.ToCharArray());
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			ITransform transform = GetTransform();

			// Input that is all ASCII comes back unchanged, so maxLength folding only happens when
			// the text holds non-ASCII characters.
			if (!MustEncode(this.Encoding.GetString(value)))
				return value;

			byte[] rtn;
			using (ByteBuffer buffer = new ByteBuffer())
			{
				while (chars.Count > 0)
				{
					char c = (char)chars.Dequeue();

					if (CanPrint(c))
					{
						if (maxLength != -1 && buffer.LastLineLength + transform.ComputeEncodedBytes(Encoding.GetBytes(new char[] { c })) > maxLength - 2)
							buffer.Write(RFCAscii.FoldingWhiteSpace);

						buffer.Write((byte)c);
						continue;
					}

					if (sb.Length > 0 && !(buffer.GetLast() == -1 || buffer.GetLast() == Ascii.SP)) 
						buffer.Write(Ascii.SP);

					// ComputeEncodedBytes counts the =?charset?X? and ?= wrapper, so this tests
					// the whole word that adding c would produce. If that passes maxLength - 3,
					// the pending run is flushed as its own word and a fold is written before a
					// new run starts.
					if (maxLength != -1 && buffer.LastLineLength + ComputeEncodedBytes(Encoding.GetBytes(sb.ToString() + Convert.ToString(c))) > maxLength - 3)
					{
						if (sb.Length > 0)
						{
							buffer.Write(EncodeCore(Encoding.GetBytes(sb.ToString())));
							sb.Remove(0, sb.Length);
						}

						buffer.Write(RFCAscii.FoldingWhiteSpace);
					}

					sb.Append(c);

					// A run ends once the next char is printable. It is then flushed as one word
					// plus a space, which keeps it apart from the ASCII text that follows.
					if (chars.Count > 0 && CanPrint((char)chars.Peek()))
					{
						buffer.Write(EncodeCore(Encoding.GetBytes(sb.ToString())));
						buffer.Write(Ascii.SP);
						sb.Remove(0, sb.Length);
					}
				}

				// Flushes a run that reaches the end of the input.
				if (sb.Length > 0)
					buffer.Write(EncodeCore(Encoding.GetBytes(sb.ToString())));

				rtn = buffer.ReadAll();
			}

			return rtn;
		}

		public byte[] Encode(byte[] value)
		{
			return Encode(value, -1);
		}

		/// <summary>
		/// Builds =?WebName?B?...?= or the Q form, e.g. UTF-8 Base64 of "é" gives =?utf-8?B?w6k=?=.
		/// Empty input throws, so callers only flush runs that are not empty.
		/// </summary>
		private byte[] EncodeCore(byte[] value)
		{
			if (value == null || value.Length == 0)
				throw new GarvaliaException(Garvalia.StringProvider.GetString("1040800006"));

			byte[] rtn;
			using (ByteBuffer buffer = new ByteBuffer())
			{
				buffer.Write(new byte[] { Ascii.Equal, Ascii.Question });
				buffer.Write(System.Text.Encoding.ASCII.GetBytes(this.Encoding.WebName));
				buffer.Write(Ascii.Question);

				if (this.MIMEEncoding == MIMEEncoding.Base64)
					buffer.Write(Ascii.U_B);
				else
					buffer.Write(Ascii.U_Q);

				buffer.Write(Ascii.Question);
				buffer.Write(GetTransform().Encode(value));
				buffer.Write(new byte[] { Ascii.Question, Ascii.Equal });
				rtn = buffer.ReadAll();
			}

			return rtn;
		}

		/// <summary>
		/// Input with no =? comes back unchanged. Otherwise the output is rebuilt, with each
		/// complete word replaced by its decoded bytes.
		/// </summary>
		public byte[] Decode(byte[] value)
		{
			byte[] startMark = new byte[2] { RFCAscii.Equal, RFCAscii.Question };
			byte[] endMark = new byte[2] { RFCAscii.Question, RFCAscii.Equal };
			byte[] questionMark = new byte[1] { RFCAscii.Question };

			using (ByteBuffer buffer = new ByteBuffer(value))
			{
				if (buffer.Find(startMark, 0) == -1)
					return value;

				using (ByteBuffer rtn = new ByteBuffer())
				{
					// Outside encoded words, CR, LF and linear whitespace bytes are dropped, so
					// spaces between adjacent words are removed.
					for (int i = 0; i < value.Length; i++)
					{
						byte b = value[i];

						// A =? needs at least one byte after it to start a word, so a =? in the
						// last two bytes is handled as plain text.
						if (i < value.Length - 2 && value[i] == RFCAscii.Equal && value[i + 1] == RFCAscii.Question)
						{
							int start = buffer.Find(startMark, i);

							int q1 = buffer.Find(questionMark, start + startMark.Length);

							int q2 = buffer.Find(questionMark, q1 + questionMark.Length);

							int end = buffer.Find(endMark, q2 + questionMark.Length);
							// The length runs from =? through ?=. For =?utf-8?B?w6k=?= starting at
							// 0, q1 is 7, q2 is 9, end is 14, so len is 16.
							int len = end - start + endMark.Length;

							if (start > -1 && end > -1)
							{
								byte[] str = new byte[len];
								Array.Copy(value, start, str, 0, len);

								rtn.Write(DecodeCore(str));
								this._Encoded = true;

								// Moves i to the last byte of the word, so the loop increment
								// resumes just after ?=.
								i += len - 1;
							}
						}
						else if (b != Ascii.CR && b != Ascii.LF && !RFCAscii.IsLwsp_char(b))
							rtn.Write(b);
					}

					return rtn.ReadAll();
				}
			}
		}

		/// <summary>
		/// Walks the word from index 1 with ? as the separator. The first ? opens the charset, the
		/// second closes it and opens the tag, the third opens the body, and a ? followed by =
		/// closes the body.
		/// </summary>
		private byte[] DecodeCore(byte[] value)
		{
			int encodingStartIndex = -1;
			bool encodingOpened = false;

			int transferProtocolStartIndex = -1;
			bool transferProtocolOpened = false;

			int bodyStartIndex = -1;
			bool bodyOpened = false;

			string transferProtocol = null;
			byte[] encodedBody = null;

			for (int i = 1; i < value.Length; i++)
			{
				byte b = value[i];

				if (b != RFCAscii.Question)
				{
					if (encodingOpened && encodingStartIndex == -1)
						encodingStartIndex = i;
					else if (transferProtocolOpened && transferProtocolStartIndex == -1)
						transferProtocolStartIndex = i;
					else if (bodyOpened && bodyStartIndex == -1)
						bodyStartIndex = i;

					continue;
				}

				if (b == RFCAscii.Question)
				{
					if (encodingOpened)
					{
						encodingOpened = false;
						transferProtocolOpened = true;

						using (ByteBuffer charsetSplitter = new ByteBuffer())
						{
							charsetSplitter.Write(value, encodingStartIndex, i - encodingStartIndex);

							// Only the part before * names the charset, e.g. utf-8*en yields
							// utf-8.
							ByteArrayCollection split = charsetSplitter.Split(Ascii.Astarisk);
							this._Encoding = System.Text.Encoding.GetEncoding(System.Text.Encoding.ASCII.GetString(split[0]));
						}

						continue;
					}

					if (transferProtocolOpened)
					{
						transferProtocolOpened = false;
						bodyOpened = true;

						transferProtocol = System.Text.Encoding.ASCII.GetString(value, transferProtocolStartIndex, i - transferProtocolStartIndex);

						// "Q" or "q" selects quoted-printable; every other tag decodes as Base64.
						if (transferProtocol.ToUpper().Equals("Q"))
							this.MIMEEncoding = MIMEEncoding.QuotedPrintable;
						else
							this.MIMEEncoding = MIMEEncoding.Base64;

						continue;
					}

					if (bodyOpened)
					{
						// Inside the body, a ? that is not followed by = counts as body content.
						if (!(value[i + 1] == RFCAscii.Equal))
							continue;

						bodyOpened = false;
						encodedBody = new byte[i - bodyStartIndex];

						Array.Copy(value, bodyStartIndex, encodedBody, 0, i - bodyStartIndex);

						break;
					}

					if (!encodingOpened)
						encodingOpened = true;
				}
			}

			// The body is decoded with the transform picked by the tag just parsed.
			return GetTransform().Decode(encodedBody);
		}

		/// <summary>
		/// Adds 7 bytes for the =?, ?, tag letter, ? and ?= parts, plus the charset name, e.g.
		/// utf-8 adds 12 to the payload size.
		/// </summary>
		public int ComputeEncodedBytes(byte[] value)
		{
			int rtn = GetTransform().ComputeEncodedBytes(value);
			rtn += 7 + this.Encoding.WebName.Length;

			return rtn;
		}
	}
}
