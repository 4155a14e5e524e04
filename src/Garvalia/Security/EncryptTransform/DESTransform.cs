using System;
using System.Security.Cryptography;
using System.Text;

namespace Garvalia.Security.EncryptTransform {
	/// <summary>
	/// DESTransform uses a symmetric transformation DES encription.
	/// </summary>
	public class DESTransform : Transform.ITransform {

		private static readonly String KEY = "CHANGEME";
		private static DES des = null;
		private static byte[] key = null;

		// A transform keeps its chaining state, so a fresh one is made for every call from the
		// same key and IV.
		static DESTransform() {
			// DES takes an 8-byte key, so KEY must stay 8 ASCII characters.
			key = Encoding.ASCII.GetBytes(KEY);
			des = DES.Create();
		}

		/// <summary>
		/// Inherits from interface ITransform.
		/// </summary>
		/// <param name="value">Value to be encoded.</param>
		/// <returns>Encoded value.</returns>
		public byte[] Encode(byte[] value) {
			// One DES instance is shared by all callers, and the lock serializes transform
			// creation on it.
			lock (des) {
				using (ICryptoTransform encryptor = des.CreateEncryptor(key, key)) {
					// Output is padded to whole 8-byte blocks: 10 bytes give 16, and 16 give 24.
					// Decode must use the same key and IV pair to reverse it.
					return encryptor.TransformFinalBlock(value, 0, value.Length);
				}
			}
		}

		/// <summary>
		/// Inherits from interface ITransform.
		/// </summary>
		/// <param name="value">Value to be decoded.</param>
		/// <returns>Decoded value.</returns>
		public byte[] Decode(byte[] value) {
			lock (des) {
				using (ICryptoTransform decryptor = des.CreateDecryptor(key, key)) {
					return decryptor.TransformFinalBlock(value, 0, value.Length);
				}
			}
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
