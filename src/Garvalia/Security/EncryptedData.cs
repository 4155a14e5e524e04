/*
 * Stores string property values in encrypted form. SetData turns the string into UTF-8 bytes,
 * encodes them with the transform named by the class's EncryptMethod attribute and stores the
 * result as a string; GetData reverses those steps. Non-string values pass through untouched. The
 * EncryptManager is built on the first GetData or SetData call, and Encode and Decode throw until
 * then. The manager is not part of the serialized data, so after deserialization it is rebuilt on
 * the next access.
 */
namespace Garvalia.Security
{
    using System;
    using System.Runtime.Serialization;
    using System.Text;

    using Garvalia;
    using Garvalia.Transform;

    /// <summary>
    /// このクラスは ITransform インターフェースを継承しており、このクラス自身が
    /// Encode/FromEncode を実装することで得られる表現データに対して、さらに暗号化／解読する機能を
    /// 追加します。
    /// </summary>
    [EncryptMethod(typeof(DefaultEncryptMethod))]
    public class EncryptedData : Data, ITransform
    {
        /// <summary>
        /// 使用文字コードです。本クラスは内部で string を使用しますので、
        /// このクラスを使用するユーザーは、このメンバを意識する必要はありません。
        /// </summary>
        private Encoding ENC = Encoding.UTF8;

        /// <summary>
        /// データを暗号化するインターフェースです。
        /// </summary>
		private ITransform _EncMan = null;

        #region EncryptedData

        /// <summary>
        /// 暗号化データのインスタンスを初期化します。
        /// </summary>
        public EncryptedData()
        {}

        /// <summary>
        /// 暗号化データのインスタンスが自信をシリアライズする情報を指定したパラメータで初期化します。
        /// </summary>
        /// <param name="info">シリアル化に必要な情報</param>
        /// <param name="context">シリアル化した文字列</param>
        protected EncryptedData(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        ///　指定されたプロパティ名で値を取得します。取得できない場合は null を返します。
        /// </summary>
        /// <param name="name">プロパティ名</param>
        /// <returns>プロパティに対応する値</returns>
        public override object GetData(string name)
        {
            if (this._EncMan == null)
            {
                // The manager is built from this object's runtime type, so a subclass that carries
                // its own EncryptMethod attribute changes the method used.
                this._EncMan = new EncryptManager(this);
            }

            object data = base.GetData(name);
            if (data is string)
            {
                // The stored text goes back to bytes, is decoded and is read as UTF-8. With the
                // default method the stored text is Base64, so its UTF-8 round trip keeps every
                // byte.
                return (ENC.GetString(Decode(ENC.GetBytes((string)data))));
            }
            return data;
        }

        /// <summary>
        ///　指定されたプロパティ名で値を設定します。値が null なら既存のプロパティを削除します。
        /// </summary>
        /// <param name="name">プロパティ名</param>
        /// <param name="value">プロパティに対応する値</param>
        public override void SetData(string name, object value)
        {
            if (this._EncMan == null)
            {
                this._EncMan = new EncryptManager(this);
            }
            if (value is string)
            {
                // A null value is not a string, so it takes the else branch and reaches
                // base.SetData unchanged.
                base.SetData(name, ENC.GetString(Encode(ENC.GetBytes((string)value))));
            }
            else
            {
                base.SetData(name, value);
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
            if (this._EncMan != null)
            {
                return this._EncMan.Encode(value);
            }
            // Reached only when Encode is called directly before any GetData or SetData call has
            // built the manager.
            throw new GarvaliaException(StringProvider.GetString("1040800099"));
        }

        /// <summary>
        /// バイト配列を暗号化解除（復号）して、復号後の値を返します。
        /// </summary>
        /// <param name="value">復号対象のバイト配列</param>
        /// <returns>復号後のバイト配列</returns>
        public byte[] Decode(byte[] value)
        {
            if (this._EncMan != null)
            {
                return this._EncMan.Decode(value);
            }
            throw new GarvaliaException(StringProvider.GetString("1040800099"));
        }

        int ITransform.ComputeEncodedBytes(byte[] value)
        {
            throw new NotSupportedException(StringProvider.GetString("1040800012"));
        }
        #endregion
    }
}
