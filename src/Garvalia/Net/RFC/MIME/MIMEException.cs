namespace Garvalia.Net.RFC.MIME
{
	using System;

	/// <summary>
	/// 表すは、 <c>MIMEException</c> クラスです。
	/// <para>Remarks</para>
	/// <para>(Public Members of Super Class)</para>
	/// <para>このクラスは、RFC-822による電子メッセージの作成関連すき
	/// 例外、すなわち MIME 例外(MIMEException) を表す <c>RFCException</c> 
	/// クラスを継承しています。</para>
	/// </summary>
	/// <preliminary/>
	/// <since>Garvalia.Net 1.0.853.2</since>
	/// <threadsafe static="true" instance="true"/>
	/// <elements>
	///		<element name="(Constructors)" access="public"/>
	///		<element name="(Constructors)" access="protected"/>
	///		<element name="GetObjectData" access="public" override="true"/>
	///	</elements>
	[Serializable()]
	public class MIMEException : RFCException, System.Runtime.Serialization.ISerializable
	{
		#region Constructors and Destructor

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		public MIMEException() : base()
		{
		}

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="message">例外メッセージを表す文字列</param>
		public MIMEException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="message">例外メッセージを表す文字列</param>
		/// <param name="innerException">内部例外を表すオブジェクト</param>
		public MIMEException(string message, System.Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="message">例外メッセージを表す文字列</param>
		/// <param name="RFCNumber">RFC標準の ID</param>
		public MIMEException(string message, string RFCNumber)
			: base(message, RFCNumber)
		{
		}

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="message">例外メッセージを表す文字列</param>
		/// <param name="RFCNumber">RFC標準の ID</param>
		/// <param name="innerException">内部例外を表すオブジェクト</param>
		public MIMEException(string message, string RFCNumber,
			System.Exception innerException)
			: base(message, RFCNumber, innerException)
		{
		}

		#endregion

		#region Serialization/Deserialization

		/// <summary>
		/// Override to the Constructor for Deserialization.
		/// </summary>
		/// <param name="info">シリアライズデータ</param>
		/// <param name="context">デシリアライズ･コンテキスト</param>
		protected MIMEException(
				System.Runtime.Serialization.SerializationInfo info,
				System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Override to GetObjectData.
		/// </summary>
		/// <param name="info">シリアライズデータ</param>
		/// <param name="context">デシリアライズ･コンテキスト</param>
		public override void GetObjectData(
				System.Runtime.Serialization.SerializationInfo info,
				System.Runtime.Serialization.StreamingContext context)
		{
			// This type adds no fields of its own, so only the base exception data is saved.
			base.GetObjectData(info, context);
		}

		#endregion
	}
}
