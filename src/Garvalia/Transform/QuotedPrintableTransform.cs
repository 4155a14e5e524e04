/*
 * Escapes chosen bytes as the escape byte followed by two uppercase hex digits, leaves other
 * printable bytes as they are, and reverses this on decode. MustEncode decides which bytes are
 * escaped, and both Encode and ComputeEncodedBytes use it, so their lengths agree. SafeMode and
 * EncodedChar change both directions, so the decoding instance must use the same settings as the
 * encoding one. The static FromString and FromByte helpers always use the defaults, SafeMode off
 * and '=' as the escape. Encode inserts no line breaks.
 */
namespace Garvalia.Transform
{
    using System;
    using System.Text;

    /// <summary>
    /// QuotedPrintable 変換クラス
    /// </summary>
    public class QuotedPrintableTransform : ITransform
    {
        #region QuotedPrintableTransform

        /// <summary>
        /// 暗号化確立を上げるオプションです。
        /// </summary>
        private bool _SafeMode = false;
        /// <summary>
        /// 暗号化確立を上げるオプションを設定し取得します。
        /// </summary>
        public bool SafeMode
        {
            // SafeMode widens the escaped set with '=', '?' and '*' when encoding, and makes
            // Decode turn '_' into a space.
            get { return _SafeMode; }
            set { _SafeMode = value; }
        }

        /// <summary>
        /// エンコード文字を取得します。
        /// </summary>
        private byte _EncChar = Ascii.Equal;
        /// <summary>
        /// エンコード文字を設定し取得します。
        /// </summary>
        public byte EncodedChar
        {
            get { return _EncChar; }
            // Any byte can become the escape byte. Encode escapes that byte itself, and Decode
            // treats only this byte as the start of an escape.
            set { _EncChar = value; }
        }
        #endregion

        #region Misc

        /// <summary>
        /// 文字列に変型して出力します。
        /// </summary>
        /// <param name="input">バイト配列</param>
        /// <param name="encoding">文字コード</param>
        /// <returns>変型された文字列</returns>
        public static byte[] FromString(string input, Encoding encoding)
        {
            QuotedPrintableTransform trans = new QuotedPrintableTransform();
            return trans.Encode(encoding.GetBytes(input));
        }

        /// <summary>
        /// バイト配列に変型して出力します。
        /// </summary>
        /// <param name="input">バイト配列</param>
        /// <param name="encoding">文字コード</param>
        /// <returns>変型された文字列</returns>
        public static string FromByte(byte[] input, Encoding encoding)
        {
            QuotedPrintableTransform trans = new QuotedPrintableTransform();
            return encoding.GetString(trans.Decode(input));
        }
        #endregion

        #region ITransform メンバ

        /// <summary>
        /// QuotedPrintable ではエンコードすべきバイトか否かを判別します。
        /// </summary>
        /// <param name="b">判別すべきバイト</param>
        /// <returns>エンコードするならば true</returns>
        private bool MustEncode(byte b)
        {
            // Under SafeMode, '?', '=' and '*' are escaped even though they fall inside the
            // pass-through ranges.
            if (this._SafeMode)
            {
                if (b == Ascii.Question)
                {
                    return true;
                }
                if (
                    b == Ascii.Equal ||
                    b == Ascii.Question ||
                    b == Ascii.Astarisk)
                {
                    return true;
                }
            }
            // The escape byte must itself be escaped, or Decode would read it as the start of a
            // sequence. With the default '=', it becomes "=3D".
            if (b == this._EncChar)
            {
                return true;
            }
            // Pass-through covers 33 to 94, 96 to 126 and tab. Space (32), underscore (95), the
            // other control codes, DEL and every byte from 128 up are escaped.
            if (
                (b >= Ascii.Exclamation && b <= Ascii.Caret) ||
                (b >= Ascii.BackQuote && b <= Ascii.Tilde) ||
                b == Ascii.HorizontalTablation)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// データを QUOTED-PRINTABLE で符号化します。
        /// </summary>
        /// <param name="value">符号化対象のバイト配列</param>
        /// <returns>符号化後の文字配列</returns>
        public byte[] Encode(byte[] value)
        {
            // A null value throws on value.Length, unlike Decode, which returns an empty array for
            // null.
            using (ByteBuffer buffer = new ByteBuffer())
            {
                for (int i = 0; i < value.Length; i++)
                {
                    byte b = value[i];
                    if (b == this._EncChar || this.MustEncode(b))
                    {
                        // The byte is written as two uppercase hex digits; for example, space
                        // becomes "=20" and 0xE3 becomes "=E3".
                        char[] hex = string.Format("{0:X2}", b).ToCharArray();
                        buffer.Write(
                            new byte[] { this._EncChar, (byte)hex[0], (byte)hex[1] });
                    }
                    else
                    {
                        buffer.Write(b);
                    }
                }
                return buffer.ReadAll();
            }
        }

        /// <summary>
        /// QUOTED-PRINTABLE で符号化された文字配列を復号化します。
        /// </summary>
        /// <param name="value">復号化対象のバイト配列</param>
        /// <returns>復号化後の文字配列</returns>
        public byte[] Decode(byte[] value)
        {
            if ((value == null) || (value.Length == 0))
            {
                return new byte[0];
            }
            using (ByteBuffer buffer = new ByteBuffer())
            {
                for (int i = 0; i < value.Length; i++)
                {
                    byte b = value[i];
                    if (b == this._EncChar)
                    {
                        // A soft line break, or an escape with no two bytes left after it.
                        if ((value.Length <= i + 2) || (
                            value[i + 1] == Ascii.CR &&
                            value[i + 2] == Ascii.LF))
                        {
                            // Together with the loop's increment, this skips the escape byte and
                            // the two bytes after it. So '=' CR LF produces nothing, and a
                            // trailing "=4" at the end of the input is dropped.
                            i += 2;
                        }
                        else
                        {
                            byte highDigit =
                                value[++i];
                            string highText =
                                System.Text.Encoding.ASCII.GetString(new byte[] { highDigit });
                            // Convert.ToByte with base 16 accepts upper- or lowercase digits and
                            // throws FormatException for any other character.
                            byte high =
                                System.Convert.ToByte(highText, 16);

                            byte lowDigit =
                                value[++i];
                            string lowText =
                                System.Text.Encoding.ASCII.GetString(new byte[] { lowDigit });
                            byte low =
                                System.Convert.ToByte(lowText, 16);

                            // The two digits combine as high * 16 + low, so "=E3" gives 14 * 16 +
                            // 3 = 227. When high is 0, the low digit alone is the byte.
                            if (high != 0)
                            {
                                buffer.Write(
                                    (byte)((high << 4) + low));
                            }
                            else
                            {
                                buffer.Write(low);
                            }
                        }
                    }
                    else
                    {
                        // '_' is read as a space only under SafeMode; otherwise it is copied as it
                        // is.
                        if (this._SafeMode && b == Ascii.UnderScore)
                        {
                            buffer.Write(Ascii.SP);
                        }
                        else
                        {
                            buffer.Write(b);
                        }
                    }
                }
                return buffer.ReadAll();
            }
        }

        /// <summary>
        /// 符号化後のバイト数を取得します。
        /// </summary>
        /// <param name="value">変換対象となるバイト配列</param>
        /// <returns>変換後のバイト数</returns>
        public int ComputeEncodedBytes(byte[] value)
        {
            // Counts 3 for every escaped byte and 1 for every other byte, matching Encode's output
            // length; for example, "a b" gives 1 + 3 + 1 = 5.
            int count = 0;
            foreach (byte b in value)
            {
                if (MustEncode(b))
                {
                    count += 3;
                }
                else
                {
                    count++;
                }
            }
            return count;
        }
        #endregion
    }
}
