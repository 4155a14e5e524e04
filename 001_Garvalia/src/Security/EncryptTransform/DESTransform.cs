using System;
using System.Security.Cryptography;
using System.Text;

namespace Garvalia.Security.EncryptTransform {
	/// <summary>
	/// DESTransform uses a symmetric transformation DES encription.
	/// </summary>
	public class DESTransform : Transform.ITransform {

		private static readonly String KEY = "CHANGEME";
		private static ICryptoTransform encryptor = null;
		private static ICryptoTransform decryptor = null;

		static DESTransform() {
			byte[] key = Encoding.ASCII.GetBytes(KEY);
			DES des = DES.Create();
			encryptor = des.CreateEncryptor(key, key);
			decryptor = des.CreateDecryptor(key, key);
		}

		/// <summary>
		/// Inherits from interface ITransform.
		/// </summary>
		/// <param name="value">Value to be encoded.</param>
		/// <returns>Encoded value.</returns>
		public byte[] Encode(byte[] value) {
			return encryptor.TransformFinalBlock(value, 0, value.Length);
		}

		/// <summary>
		/// Inherits from interface ITransform.
		/// </summary>
		/// <param name="value">Value to be decoded.</param>
		/// <returns>Decoded value.</returns>
		public byte[] Decode(byte[] value) {
			return decryptor.TransformFinalBlock(value, 0, value.Length);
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
