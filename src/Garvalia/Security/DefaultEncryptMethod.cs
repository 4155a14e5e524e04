/*
 * Chains two transforms. Encode runs DESTransform and then Base64Transform on the result, and
 * Decode undoes them in the opposite order, so Decode only accepts output produced by Encode.
 * Fresh transform instances are built on every call, and no state is kept between calls.
 */
namespace Garvalia.Security
{
    using System;
    using Garvalia;
    using Garvalia.Transform;
    using Garvalia.Security.EncryptTransform;

    /// <summary>
    /// このクラスは強く暗号化します。多重に暗号化処理を行うため、不正に暗号化解除できない
    /// ように、一般的な暗号化クラスを使用したデータ構造とは違うデータ構造になります。
    /// このクラスで暗号化したデータをご使用になる場合は、必ず同じクラスで暗号化解除してください。
    /// </summary>
    public class DefaultEncryptMethod : ITransform
    {
        #region DefaultEncryptMethod

        /// <summary>
        /// このクラスのインスタンスを初期化します。
        /// </summary>
        public DefaultEncryptMethod()
        {}

        #endregion

        #region Encode/Decode

        /// <summary>
        /// バイト配列を暗号化（符号化）して、符号化後の値を返します。
        /// </summary>
        /// <param name="value">符号化対象のバイト配列</param>
        /// <returns>符号化後のバイト配列</returns>
        public byte[] Encode(byte[] value)
        {
            ITransform des = new DESTransform();
            ITransform b64 = new Base64Transform();
            // Base64 is applied last, so the encrypted bytes come out as ASCII text bytes that
            // survive conversion to a string.
            return b64.Encode(des.Encode(value));
        }
        /// <summary>
        /// バイト配列を暗号化解除（復号）して、復号後の値を返します。
        /// </summary>
        /// <param name="value">復号対象のバイト配列</param>
        /// <returns>復号後のバイト配列</returns>
        public byte[] Decode(byte[] value)
        {
            ITransform des = new DESTransform();
            ITransform b64 = new Base64Transform();
            return des.Decode(b64.Decode(value));
        }
        /// <summary>
        /// Not supported here; this member always throws NotSupportedException.
        /// </summary>
        int ITransform.ComputeEncodedBytes(byte[] value)
        {
            throw new NotSupportedException(StringProvider.GetString("1040800012"));
        }
        #endregion
    }
}
