/*
 * Converts bytes to and from Base64 text held as ASCII byte arrays, using a 65-entry table of the
 * 64 digits plus the padding byte. Encode packs each group of three input bytes into a 24-bit
 * holder and writes four six-bit table characters, shortening the last group and adding '='
 * padding. Decode strips line breaks, reads four characters per group and writes three bytes minus
 * that group's padding. FromString and FromByte wrap Encode and Decode with a text encoding, and
 * ComputeEncodedBytes predicts the length of Encode's output.
 */
namespace Garvalia.Transform
{
    using System;
    using System.Text;

    using Garvalia;

    /// <summary>
    /// Base64 変換クラス。
    /// </summary>
    public class Base64Transform : ITransform
    {
        /// <summary>
        /// 文字列に変型して出力します。
        /// </summary>
        /// <param name="input">バイト配列</param>
        /// <param name="encoding">文字コード</param>
        /// <returns>変型された文字列</returns>
        public static byte[] FromString(string input, Encoding encoding)
        {
            // The string is turned into bytes with the given encoding first, so the result is the
            // Base64 of those bytes.
            Base64Transform trans = new Base64Transform();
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
            Base64Transform trans = new Base64Transform();
            return encoding.GetString(trans.Decode(input));
        }

        /// <summary>
        /// Base64 変換テーブルです。
        /// </summary>
        private static byte[] Base64Table =
			{
				Ascii.U_A, Ascii.U_B, Ascii.U_C, Ascii.U_D, Ascii.U_E, Ascii.U_F, Ascii.U_G,
				Ascii.U_H, Ascii.U_I, Ascii.U_J, Ascii.U_K, Ascii.U_L, Ascii.U_M, Ascii.U_N,
				Ascii.U_O, Ascii.U_P, Ascii.U_Q, Ascii.U_R, Ascii.U_S, Ascii.U_T, Ascii.U_U,
				Ascii.U_V, Ascii.U_W, Ascii.U_X, Ascii.U_Y, Ascii.U_Z,
                
                Ascii.L_A, Ascii.L_B, Ascii.L_C, Ascii.L_D, Ascii.L_E, Ascii.L_F, Ascii.L_G,
				Ascii.L_H, Ascii.L_I, Ascii.L_J, Ascii.L_K, Ascii.L_L, Ascii.L_M, Ascii.L_N,
				Ascii.L_O, Ascii.L_P, Ascii.L_Q, Ascii.L_R, Ascii.L_S, Ascii.L_T, Ascii.L_U,
				Ascii.L_V, Ascii.L_W, Ascii.L_X, Ascii.L_Y, Ascii.L_Z,

				Ascii.Digit0, Ascii.Digit1, Ascii.Digit2, Ascii.Digit3, Ascii.Digit4,
				Ascii.Digit5, Ascii.Digit6, Ascii.Digit7, Ascii.Digit8, Ascii.Digit9,

				Ascii.Plus, Ascii.Slash, Ascii.Equal
			};

        /// <summary>
        /// Base64 に変換します。
        /// </summary>
        /// <param name="input">変換元のバイト</param>
        /// <returns>変換後のバイト</returns>
        private static byte ToBase64(byte input)
        {
            // Only 0 to 63 are digit indexes. Index 64 holds the padding byte, which Encode writes
            // directly rather than through this method.
            if (input > 63)
            {
                throw new ArgumentException();
            }
            return Base64Table[input];
        }

        /// <summary>
        /// Base64 テーブルからバイトを検索します。
        /// </summary>
        /// <param name="input">検索するバイト</param>
        /// <returns>Base64テーブルの位置</returns>
        private static byte FromBase64(byte input)
        {
            // A linear search of the table. '=' is found at index 64, which Decode replaces with
            // 0, and any byte not in the table raises ArgumentException.
            int offset = Array.IndexOf<byte>(Base64Table, input);
            if (offset != -1)
            {
                return (byte)offset;
            }
            throw new ArgumentException(StringProvider.GetString("1040800005"));
        }

        /// <summary>
        /// バイト配列を Base64でエンコードします。
        /// </summary>
        /// <param name="value">エンコードされるバイト配列</param>
        /// <returns>エンコードされるたバイト配列</returns>
        public byte[] Encode(byte[] value)
        {
            // Null input throws, while empty input is returned as the same array rather than a
            // copy.
            if (value == null)
            {
                throw new GarvaliaException(StringProvider.GetString("1040800006"));
            }
            if (value.Length == 0)
            {
                return value;
            }
            ByteBuffer input = new ByteBuffer(value);
            ByteBuffer output = new ByteBuffer();
            uint holder = 0;
            int length = 0;
            int paddings = 0;
            do
            {
                // Each pass takes a full three-byte group. A one- or two-byte tail sets paddings
                // to 2 or 1, and since a tail can only be the last group, the padding count is
                // final when the loop ends.
                if (input.RemainBytes >= 3 || input.RemainBytes == 0)
                {
                    length = 3;
                }
                else
                {
                    length = input.RemainBytes;
                    paddings = 3 - length;
                }
                for (int i = 0; i < length; i++)
                {
                    uint temp = input.Read(1)[0];
                    // Byte i of the group lands in bits 23-16, 15-8 or 7-0. For example, the tail
                    // 0x4D 0x61 gives holder 0x4D6100.
                    holder |= temp << (8 * (2 - i));
                    if (i == length - 1)
                    {
                        // A group of n bytes yields n + 1 characters. For 0x4D6100 with one
                        // padding, the six-bit fields 19, 22 and 4 become 'T', 'W' and 'E', and
                        // the final '=' makes "TWE=".
                        for (int j = 0; j < (4 - paddings); j++)
                        {
                            byte temp2 = (byte)(0x3f & (holder >> (6 * (3 - j))));
                            output.Write(ToBase64(temp2));
                        }
                        // Clearing the holder keeps one group's bits from leaking into the next,
                        // since bytes are ORed in.
                        holder = 0;
                    }
                }
            } while (input.RemainBytes != 0);
            if (paddings > 0)
            {
                for (int i = 0; i < paddings; i++)
                {
                    output.Write(Ascii.Equal);
                }
            }
            return output.ReadAll();
        }

        /// <summary>
        /// バイト配列を Base64 でデコードします。
        /// </summary>
        /// <param name="value">デコードされるバイト配列</param>
        /// <returns>デコードされバイト配列</returns>
        public byte[] Decode(byte[] value)
        {
            if (value == null)
            {
                throw new GarvaliaException(StringProvider.GetString("1040800007"));
            }
            if (value.Length == 0)
            {
                return value;
            }
            ByteBuffer input = new ByteBuffer(value);
            ByteBuffer output = new ByteBuffer();
            // CR and LF are handed to Strip before any group is read, because every byte the loop
            // reads must be found in the table.
            input.Strip(new byte[] { Ascii.CR, Ascii.LF });
            uint holder = 0;
            // Input is read in fixed groups of four characters, so after stripping, its length is
            // expected to be a multiple of four.
            int length = 4;
            int paddings = 0;
            do
            {
                for (int i = 0; i < length; i++)
                {
                    byte data = input.Read(1)[0];
                    uint base64Value = FromBase64(data);
                    // '=' is still looked up first and found at index 64. It is then counted as
                    // padding and given the value 0, so it adds no bits.
                    if (data == Ascii.Equal)
                    {
                        base64Value = 0;
                        paddings++;
                    }
                    holder |= (base64Value << (6 * (3 - i)));
                    if (i == length - 1)
                    {
                        // Three bytes minus the group's padding are written. "TWE=" has one
                        // padding, giving 0x4D and 0x61.
                        for (int j = 0; j < (3 - paddings); j++)
                        {
                            byte temp = (byte)(0xff & (holder >> (8 * (2 - j))));
                            output.Write(temp);
                        }
                        holder = 0;
                        // Padding is counted per group and reset here, so an '=' inside an earlier
                        // group shortens only that group's output.
                        paddings = 0;
                    }
                }
            } while (input.RemainBytes != 0);
            return output.ReadAll();
        }

        /// <summary>
        /// 変換後のバイト数を取得します。
        /// </summary>
        /// <param name="value">変換対象となるバイト配列</param>
        /// <returns>変換後のバイト数</returns>
        public int ComputeEncodedBytes(byte[] value)
        {
            // The division is integer division done before Ceiling, so Ceiling changes nothing and
            // the added 1 does the rounding up. For example, 5 bytes give (1 + 1) * 4 = 8 and 6
            // bytes give 2 * 4 = 8, matching Encode's padded length. Null input throws
            // NullReferenceException.
            if ((value.Length % 3) > 0)
            {
                return (int)(Math.Ceiling((double)(value.Length / 3)) + 1) * 4;
            }
            return (int)(value.Length / 3) * 4;
        }
    }
}
