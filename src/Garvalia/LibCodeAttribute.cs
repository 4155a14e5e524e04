using System;

namespace Garvalia
{
	/// <summary>
	/// ライブラリコードのAttributeクラスです。
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class LibCodeAttribute : Attribute
	{
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="libCode">ライブラリコード</param>
		public LibCodeAttribute(string libCode)
		{
			// The code is read by StringProvider, which checks whether it ends with "2".
			_LibCode = libCode;
		}
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="libCode">ライブラリコード</param>
		/// <param name="description">ライブラリの説明</param>
		public LibCodeAttribute(string libCode,string description) : this(libCode)
		{
			// The description is optional and stays null with the one-argument constructor.
			_Description = description;
		}


		private string _LibCode = null;
		private string _Description = null;
		/// <summary>
		/// ライブラリコードを取得します。
		/// </summary>
		public string LibCode
		{
			get{return _LibCode;}
		}
		/// <summary>
		/// ライブラリの説明を取得します。
		/// </summary>
		public string Description
		{
			get{return _Description;}
		}
	}
}
