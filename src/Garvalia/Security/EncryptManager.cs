/*
 * Looks up the EncryptMethodAttribute on the runtime type of the object it is given and forwards
 * Encode and Decode to the transform that attribute carries. Without such an attribute, both
 * methods return their input unchanged.
 */
namespace Garvalia.Security
{
    using System;
    using System.Reflection;

    using Garvalia.Transform;

    /// <summary>
    /// このクラスは、EncryptMethodAttribute を使用して、
    /// インスタンスに定義された暗号化メソッドを参照し、
    /// そのメソッドを使って暗号化や暗号化解除する処理を行います。
    /// </summary>
    public class EncryptManager: ITransform
	{
        #region EncryptManager

		private ITransform _SecureMethod = null;

        /// <summary>
        /// 暗号化マネージャを初期化します。
        /// </summary>
        /// <param name="realTarget">暗号化メソッドを指定した実体</param>
        public EncryptManager(ITransform realTarget)
		{
			// A null realTarget fails here with a NullReferenceException.
			Type targettype = realTarget.GetType();
			// Base classes are searched too, so a class derived from an attributed type uses its
			// ancestor's method unless it declares its own. AllowMultiple is false, so index 0 is
			// the only candidate.
			object[] attrobjs =
				targettype.GetCustomAttributes(typeof(EncryptMethodAttribute), true);
			if (attrobjs != null && attrobjs.Length > 0)
			{
				EncryptMethodAttribute attr
					= (EncryptMethodAttribute)attrobjs[0];
				_SecureMethod = attr.EncryptMethod;
			}
		}
        #endregion

        #region Encode/Decode

		/// <summary>
		/// バイト配列を暗号化（符号化）して、符号化後の値を返します。
		/// </summary>
		/// <param name="value">符号化対象のバイト配列</param>
		/// <returns>符号化後のバイト配列</returns>
        public byte[] Encode(byte[] value)
		{
            if (this._SecureMethod != null)
			{
                return this._SecureMethod.Encode(value);
			}
			return value;
		}

		/// <summary>
		/// バイト配列を暗号化解除（復号）して、復号後の値を返します。
		/// </summary>
		/// <param name="value">復号対象のバイト配列</param>
		/// <returns>復号後のバイト配列</returns>
        public byte[] Decode(byte[] value)
		{
            if (this._SecureMethod != null)
			{
                return this._SecureMethod.Decode(value);
			}
			return value;
		}

        int ITransform.ComputeEncodedBytes(byte[] value)
        {
            throw new NotSupportedException(StringProvider.GetString("1040800012"));
        }
        #endregion
    }
}
