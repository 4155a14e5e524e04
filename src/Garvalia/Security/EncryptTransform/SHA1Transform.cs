using System;
using System.Security.Cryptography;
using System.Text;

namespace Garvalia.Security.EncryptTransform {
	/// <summary>
	/// SHA1Transform uses a cryptographic hash algorithm SHA1.
	/// </summary>
	public class SHA1Transform : Transform.ITransform {

		private static SHA1 sha1 = null;

		static SHA1Transform() {
			sha1 = SHA1.Create();
		}

		/// <summary>
		/// Inherits from interface ITransform.
		/// </summary>
		/// <param name="value">Value to be encoded.</param>
		/// <returns>Encoded value.</returns>
		public virtual byte[] Encode(byte[] value) {
			// The shared instance is locked per call because a HashAlgorithm keeps state while
			// hashing. The result is always 20 bytes.
			lock (sha1) {
				return sha1.ComputeHash(value, 0, value.Length);
			}
		}

		/// <summary>
		/// Inherits from interface ITransform.
		/// </summary>
		/// <param name="value">Value to be decoded.</param>
		/// <returns>Decoded value.</returns>
		public byte[] Decode(byte[] value) {
			// A hash cannot be reversed.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Inherits from interface ITransform.
		/// </summary>
		/// <param name="value"></param>
		/// <returns>Number of byte.</returns>
		int Transform.ITransform.ComputeEncodedBytes(byte[] value) {
			throw new NotSupportedException(StringProvider.GetString("1040800012"));
		}

	}
}
