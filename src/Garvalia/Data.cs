namespace Garvalia
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// 汎用的なデータを保持するクラス。
    /// アプリケーションにおいて頻繁に使用されるデータクラスの簡易クラスとしても機能します。
    /// </summary>
    [Serializable]
    public class Data : ObjectBase, ISerializable
    {
        #region Data

        /// <summary>
        /// データインスタンスを初期化します。
        /// </summary>
        public Data()
        {
        }
        /// <summary>
        /// 継承先でオーバーライドするためのデフォルトインスタンス化アイテム
        /// </summary>
        /// <param name="info">シリアル化に必要な情報</param>
        /// <param name="context">シリアル化した文字列</param>
        protected Data(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {}

        /// <summary>
        /// 継承先でオーバーライドするためのデフォルトインスタンス化アイテム
        /// </summary>
        /// <param name="info">シリアル化に必要な情報</param>
        /// <param name="context">シリアル化した文字列</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Keeps the property store in the serialized data. An override that drops this call
            // also drops every value set through SetData.
            base.GetObjectData(info, context);
        }
        /// <summary>
        ///　指定されたプロパティ名で値を取得します。取得できない場合は null を返します。
        /// </summary>
        /// <param name="name">プロパティ名</param>
        /// <returns>プロパティに対応する値</returns>
        public virtual object GetData (string name)
        {
            // The explicit cast calls the base ICustomProperty implementation directly. This is
            // why an override of GetData can call base.GetData without recursing into itself.
            return ((ICustomProperty)this).GetProperty(name);
        }

        /// <summary>
        ///　指定されたプロパティ名で値を設定します。値が null なら既存のプロパティを削除します。
        /// </summary>
        /// <param name="name">プロパティ名</param>
        /// <param name="value">プロパティに対応する値</param>
        public virtual void SetData (string name, object value)
        {
            ((ICustomProperty)this).SetProperty(name, value);
        }
        #endregion
    }
}
