using System;
using System.Runtime.Serialization;

namespace Garvalia 
{
	/// <summary>
	/// ライブラリ提供のシステムによる例外です。 システム共通の例外を記載します。 
	/// </summary>
	[Serializable()]
	public class GarvaliaException : Exception
	{
		/// <summary>
		/// 例外を新規に作成します。 
		/// </summary>
		public GarvaliaException()
		{
		}

		/// <summary>
		/// メッセージを設定して例外を新規に作成します。 
		/// </summary>
		/// <param name="message"></param>
		public GarvaliaException(string message) : base(message)
		{
		}

		/// <summary>
		/// メッセージと、この利用により発生した例外を創出する例外を新規に作成します。
		/// </summary>
		public GarvaliaException(string message, Exception innerException) : base(message,innerException)
		{
		}

		#region ISerializable メンバ

		/// <summary>
		/// 独自のSerializationInfoオブジェクトを定義、serialize することを可能にするインターフェース拡張実装です。
		/// </summary>
		/// <param name="info">シリアライズ化された独自のオブジェクト情報</param>
		/// <param name="context">同じストリーム内で接続されたシリアライズするためのStreamingContext</param>
		public override void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			// There are no extra fields, so the base data alone round-trips.
			base.GetObjectData (info, context);
		}

		/// <summary>
		/// ISerializableインターフェースの拡張元から独自のSerializationInfoオブジェクトを作成するための特化になります。
		/// </summary>
		/// <param name="info">シリアライズ化された独自のオブジェクト情報</param>
		/// <param name="context">同じストリーム内で接続されたシリアライズするためのStreamingContext</param>
		public GarvaliaException(SerializationInfo info, StreamingContext context) : base(info,context)
		{
		}

		#endregion
	}
}
