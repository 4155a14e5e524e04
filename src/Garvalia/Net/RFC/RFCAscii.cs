/*
 * Byte constants and character-class tests for RFC 822 / 2822 parsing. Each member is static and
 * either forwards to an Ascii constant or compares one byte against fixed ranges and sets, so the
 * struct holds no state of its own.
 */
using Garvalia;

namespace Garvalia.Net.RFC
{
	/// <summary>
	/// RFC 822 / 2822 で扱う Ascii 文字と文字種の判定を扱うストラクチャです。
	/// </summary>
	public struct RFCAscii
	{
		#region RFCAscii

		/// <summary>
		/// Each property reads the matching Ascii constant on every access rather than storing a
		/// copy.
		/// </summary>
		public static byte CR                { get { return Ascii.CR; } }
		public static byte LF                { get { return Ascii.LF; } }
		public static byte Space             { get { return Ascii.SP; } }
		public static byte Colon             { get { return Ascii.Colon; } }
		public static byte SemiColon         { get { return Ascii.SemiColon; } }
		public static byte Equal             { get { return Ascii.Equal; } }
		public static byte Question          { get { return Ascii.Question; } }
		public static byte Period            { get { return Ascii.Period; } }
		public static byte Digit4            { get { return Ascii.Digit4; } }
		public static byte Digit5            { get { return Ascii.Digit5; } }

		/// <summary>
		/// 折りたたみ (CRLF の後に空白)
		/// </summary>
		public static byte[] FoldingWhiteSpace { get { return new byte[]{ Ascii.CR, Ascii.LF, Ascii.SP }; } }

		/// <summary>
		/// リニアホワイトスペース (SP, HT)
		/// </summary>
		public static byte[] LWSP_char       { get { return new byte[]{ Ascii.SP, Ascii.HT }; } }

		/// <summary>
		/// RFC 822 の specials ( ) &lt; &gt; @ , ; : \ " . [ ]
		/// </summary>
		public static byte[] Specials
		{
			get
			{
				// A new array is built on every read, so a caller that changes the returned array
				// does not change what the next caller gets.
				return new byte[]{ Ascii.LeftBracket, Ascii.RightBracket, Ascii.LessThan, Ascii.GreaterThan,
								   Ascii.AtMark, Ascii.Comma, Ascii.SemiColon, Ascii.Colon, Ascii.BackSlash,
								   Ascii.DoubleQuote, Ascii.Period, Ascii.SquareLeftBracket, Ascii.SquareRightBracket };
			}
		}

		public static bool IsLwsp_char(byte b)
		{
			return b == Ascii.SP || b == Ascii.HT;
		}

		public static bool IsAlpha(byte b)
		{
			// Two inclusive ranges bounded by Ascii constants; a byte outside both gives false.
			return (Ascii.U_A <= b && b <= Ascii.U_Z) || (Ascii.L_A <= b && b <= Ascii.L_Z);
		}

		public static bool IsDigit(byte b)
		{
			return Ascii.Digit0 <= b && b <= Ascii.Digit9;
		}

		/// <summary>
		/// RFC 2822 の atext と "." であるかを判定します。
		/// </summary>
		public static bool IsDotAtom(byte b)
		{
			// Bytes of 128 and above cast to chars that are not in the symbol string, so they give
			// false; the period is accepted here on top of the atext symbols.
			return IsAlpha(b) || IsDigit(b) || b == Ascii.Period || "!#$%&'*+-/=?^_`{|}~".IndexOf((char)b) != -1;
		}

		/// <summary>
		/// RFC 2822 の NO-WS-CTL (1-8, 11, 12, 14-31, 127) であるかを判定します。
		/// </summary>
		public static bool IsNoWsCtl(byte b)
		{
			// NUL (0), HT (9), LF (10) and CR (13) are left out, so whitespace and line breaks
			// never count as NO-WS-CTL.
			return (1 <= b && b <= 8) || b == 11 || b == 12 || (14 <= b && b <= 31) || b == 127;
		}
		#endregion
	}
}
