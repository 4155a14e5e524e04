/*
 * Attaches an ITransform implementation to a class by naming its type. The attribute builds one
 * instance of that type in its own constructor, and EncryptManager reads it back through
 * EncryptMethod.
 */
namespace Garvalia.Security
{
    using System;

    using Garvalia;
    using Garvalia.Transform;

	/// <summary>
	/// このクラスは、暗号化メソッドをクラスに対して属性付けるクラスです。
	/// この属性は、クラスに対してのみ使用でき、一つのクラスに対して一つしか指定できません。
	/// この属性を使用しても、インスタンス化してメソッドを呼び出さない限り暗号化機能を使用できません。
	/// ですので、この属性を使用したインスタンスに対しては、EncryptManager を使用して、
	/// その暗号化機能を利用してください。
	/// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public class EncryptMethodAttribute: Attribute
    {
        #region EncryptMethodAttribute

        private ITransform _EncryptMethod = null;

		/// <summary>
        /// 暗号化メソッドアトリビュートを初期化します。
		/// </summary>
		/// <param name="methodType">暗号化メソッドクラスの型</param>
		public EncryptMethodAttribute(Type methodType)
		{
			// Passing null arguments selects the parameterless constructor, so a type without one
			// makes CreateInstance throw before the ITransform check.
			object methodobj = Activator.CreateInstance(methodType, null);
			if (methodobj is ITransform) {
				this._EncryptMethod = (ITransform)methodobj;
			}
			else {
				throw new Exception(StringProvider.GetString("1040810001"));
			}
		}

		/// <summary>
        /// 暗号化メソッドの ITransform を取得します。
		/// </summary>
		public ITransform EncryptMethod
		{
			get { return _EncryptMethod; }
		}
        #endregion
    }
}
