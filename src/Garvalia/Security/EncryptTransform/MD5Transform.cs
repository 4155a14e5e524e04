using System;
using System.Security.Cryptography;
using System.Text;

namespace Garvalia.Security.EncryptTransform {
	/// <summary>
	/// MD5Transform uses a cryptographic hash algorithm MD5(Message Digest).
	/// </summary>
	public class MD5Transform : Transform.ITransform {

		private static MD5 md5 = null;

		static MD5Transform() {
			md5 = MD5.Create();
		}

		/// <summary>
		/// Inherits from interface ITransform.
		/// </summary>
		/// <param name="value">Value to be encoded.</param>
		/// <returns>Encoded value.</returns>
		public virtual byte[] Encode(byte[] value) {
			// A HashAlgorithm keeps internal state while hashing, so the shared static instance is
			// locked per call. The output is always 16 bytes.
			lock (md5) {
				return md5.ComputeHash(value, 0, value.Length);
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

	/// <summary>
	/// HMACMD5Transform uses Keyed-Hashing for Message Authentication using with MD5 algorithm.
	/// </summary>
	public class HMACMD5Transform : MD5Transform {

		private static byte[] _IPAD = null;

		private static byte[] _OPAD = null;

		static HMACMD5Transform() {
			// 64 bytes is the MD5 block size, so the inner and outer pads are that long.
			_IPAD = new byte[64];
			_OPAD = new byte[64];
			for (int i = 0; i < 64; i++) {
				_IPAD[i] = 0x36;
				_OPAD[i] = 0x5C;
			}
		}

		private byte[] _Key = null;

		/// <summary>
		/// Initializes seret key for HMAC.
		/// </summary>
		/// <param name="key">Secret key.</param>
		public HMACMD5Transform(string key) {
			// Non-ASCII characters become '?' under ASCII encoding, so keys that differ only in
			// them give the same HMAC.
			byte[] tmp = Encoding.ASCII.GetBytes(key);
			byte[] Key = null;
			// Keys longer than one block are first reduced to their 16-byte MD5. base.Encode is
			// plain MD5, not the override.
			if (tmp.Length > 64) {
				Key = base.Encode(tmp);
			}
			else {
				Key = tmp;
			}
			// Shorter keys are zero-padded: a 10-byte key fills RealKey[0..9] and leaves 54 zero
			// bytes.
			byte[] RealKey = new byte[64];
			Array.Copy(Key, 0, RealKey, 0, Key.Length);
			_Key = RealKey;
		}

		/// <summary>
		/// Gets constant value for XOR operation for inner secret key calculation.
		/// </summary>
		protected byte[] IPAD {
			get {
				return _IPAD;
			}
		}

		/// <summary>
		/// Gets constant value for XOR operation for outer secret key calculation.
		/// </summary>
		protected byte[] OPAD {
			get {
				return _OPAD;
			}
		}

		/// <summary>
		/// XOR operation.
		/// </summary>
		/// <param name="a">Value(Type:byte[]).</param>
		/// <param name="b">Value(Type:byte[]).</param>
		/// <returns>XOR Value(Type:byte[])</returns>
		protected byte[] XOR(byte[] a, byte[] b) {
			// Both inputs must hold at least 64 bytes, and only the first 64 are combined.
			byte[] result = new byte[64];
			for (int i = 0; i < result.Length; i++) {
				result[i] = (byte)(a[i] ^ b[i]);
			}
			return result;
		}

		/// <summary>
		/// H operation for Message Digest.
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns>Message Digest(Type:byte[])</returns>
		protected byte[] H(byte[] a, byte[] b) {
			using (ByteBuffer buff = new ByteBuffer()) {
				buff.Write(a);
				buff.Write(b);
				// base.Encode is plain MD5, not this class's override, so H does not recurse into
				// HMAC.
				return base.Encode(buff.ReadAll());
			}
		}

		/// <summary>
		/// Overrides ITransform's Encode method.
		/// </summary>
		/// <param name="value"></param>
		public override byte[] Encode(byte[] value) {
			byte[] k = _Key;
			// The inner hash takes (key XOR ipad) then value and gives 16 bytes. The outer hash
			// takes (key XOR opad) then that digest, 80 bytes in and 16 bytes out.
			return H(XOR(OPAD, k), H(XOR(IPAD, k), value));
		}

	}

}
