using System;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting;
using System.Xml.Serialization;

namespace Garvalia
{
	/// <summary>
	/// Contextクラスはシステム全体の状態、やりとりする情報を収納するクラスです。 
	/// プロジェクトによって、必要とする情報が異なりますので子クラスを作成して必要な情報を付け足してください。 
	/// アクセス性を高めるために、継続的に使用する値などを提供しています。 (できる限り継続してご利用ください)
	/// </summary>
	[Serializable()]
	public abstract class Context : Data, ISerializable
	{
		#region ISerializable メンバ

		/// <summary>
		/// 独自のSerializationInfoオブジェクトを定義、serialize することを可能にするインターフェース拡張実装です。
		/// </summary>
		/// <param name="info">シリアライズ化された独自のオブジェクト情報</param>
		/// <param name="context">同じストリーム内で接続されたシリアライズするためのStreamingContext</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// This adds nothing beyond Data's serialization; subclasses extending it must call
			// base.
			base.GetObjectData (info, context);
		}

		/// <summary>
		/// ISerializableインターフェースの拡張元から独自のSerializationInfoオブジェクトを作成するための特化になります。
		/// </summary>
		/// <param name="info">シリアライズ化された独自のオブジェクト情報</param>
		/// <param name="context">同じストリーム内で接続されたシリアライズするためのStreamingContext</param>
		protected Context(SerializationInfo info, StreamingContext context) : base(info,context)
		{
			
		}

		#endregion
		/// <summary>
		/// データオブジェクトを新規に作成します。 
		/// </summary>
		protected Context() : base()
		{
		}

		/// <summary>
		/// プロパティ設定項目
		/// </summary>
		protected override void InitEntries()
		{
			// Subclasses that add entries should call this base first.
			base.InitEntries ();
		}
	}
}
