using System;
using System.Collections;
using System.Security.Cryptography;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;
using System.Xml.XPath;

namespace Garvalia
{
	/// <summary>
	/// Customマーカーを使用するクラスのAPIを提供するためのモデルです。 
	/// Normalデータマーカー(各クラスで定義されているGetter/Setterメソッドが該当する)と
	/// 区別するために使用します。 
	/// 
	///ex. 
	///<code>
	/// class HogeClass : ICustomPropertyUser
	/// {
	///		public string Name
	///		{
	///			get{return PropertyManager.GetTextProperty(this,"Name")}
	///			set{PropertyManager.GetTextProperty(this,"Name",value)}
	///		}
	///		public string Address
	///		{
	///			get{return PropertyManager.GetTextProperty(this,"Address")}
	///			set{PropertyManager.GetTextProperty(this,"Address",value)}
	///		}
	/// }
	/// </code> 
	/// <seealso cref="Garvalia.CustomPropertyManager"/>
	/// <seealso cref="Garvalia.ICustomProperty"/>
	/// </summary>
	[Serializable()]
	public class CustomPropertyManager : IDisposable,ICustomProperty , ISerializable
	{
		// 各content への参照を保持する
		private IDictionary PROPERTIES = new Hashtable();

		/// <summary>
		/// 生成を行います。
		/// </summary>
		public CustomPropertyManager()
		{
		}

		#region ISerializable メンバ

		private CustomPropertyManager(SerializationInfo info, StreamingContext context)
		{
			// The key must match GetObjectData. The dictionary comes back as a Hashtable.
			PROPERTIES = (IDictionary)info.GetValue("Properties",typeof(Hashtable));
		}
		void ISerializable.GetObjectData (SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Properties",PROPERTIES);
		}

		#endregion

		#region IDisposable メンバ

		/// <summary>
		/// オブジェクトを破棄します。
		/// </summary>
		public void Dispose()
		{
			PROPERTIES.Clear();
			// After Dispose, any get or set throws, because the dictionary is null.
			PROPERTIES = null;
		}

		#endregion

		#region ICustomProperty 実装
		/// <summary>
		/// 指定した名前のプロパティの値を返します。
		/// </summary>
		/// <param name="target">プロパティの配置操作のターゲット</param>
		/// <param name="name">取得するプロパティの名前</param>
		/// <returns>プロパティの値</returns>
		public object GetPropety(ICustomProperty target,string name)
		{
			// The target argument is ignored; values always come from this manager's own
			// dictionary.
			return ((ICustomProperty)this).GetProperty(name);
		}
		/// <summary>
		/// 指定した名前のプロパティを設定します。
		/// </summary>
		/// <param name="target">プロパティの配置操作のターゲット</param>
		/// <param name="name">設定するプロパティの名前</param>
		/// <param name="value">設定するプロパティの値</param>
		public void SetProperty(ICustomProperty target,string name,object value)
		{
			((ICustomProperty)this).SetProperty(name,value);
		}
		void ICustomProperty.SetProperty(string name, object value)
		{
			// Setting a name again overwrites the old value. Storing null keeps the key with a
			// null value.
			PROPERTIES[name] = value;
		}
		object ICustomProperty.GetProperty(string name)
		{
			// A missing name returns null, the same result as a stored null.
			return PROPERTIES[name];
		}
		#endregion
	}
}
