using System;

namespace Garvalia.Net.RFC
{
	/// <summary>
	/// ByteBuffer for RFC String.
	/// </summary>
	public class RFCByteBuffer : ByteBuffer
	{
		/// <summary>
		/// Constructs a new instance of RFCByteBuffer from Byte Array.
		/// </summary>
		public RFCByteBuffer(byte[] buffer) : base(buffer) {}
		/// <summary>
		/// Reads a subsequent RFC Line in the buffer.
		/// </summary>
		/// <returns>ByteArray that was read, or null.</returns>
		public override byte[] ReadLine()
		{
			byte[] line;
			ByteBuffer joined = new ByteBuffer();
			// Joins a logical header line from its folded physical lines: a line that is followed
			// by a space or tab continues on the next one.
			while(true) {
				line = base.ReadLine();
				if(line == null) {
					// Can't read
					return null;
				}
				joined.Write(line);
				// RemainBytes is checked first so that peeking never reads past the end of the
				// buffer on the last line.
				if(this.RemainBytes > 0 && RFCAscii.IsLwsp_char((byte)this.GetNextByte())) {
					// The line break is dropped and one folding white space is written in its
					// place, so the continued text stays separated.
					joined.Write(RFCAscii.FoldingWhiteSpace);
				}else {
					break;
				}
			}

			return joined.ReadAll();
		}
	}
}
