namespace Garvalia.Net.RFC.MIME
{
	using System;
	using Garvalia.Net.RFC.Entities;
	using Garvalia.Net.RFC.MIME.Entities;

	/// <summary>
	/// 表すは、 <c>MIMEMailBoxListHeaderField</c> クラスです。
	/// <para>Remarks</para>
	/// <para>(Public Members of Super Classes)</para>
	/// <para>このクラスは、MIME(メール)メッセージの電子メールボックスリストヘッダ
	/// フィールドを表す <c>MIMEHeaderField</c> クラスを継承し、メッセージヘッダフィールド
	/// が電子メールボックスリスト形式である場合に、それに特化したインスタンスとして機能する
	/// ために用いられます。</para>
	/// </summary>
	/// <preliminary/>
	/// <since>Garvalia.Net 1.0.853.2</since>
	/// <threadsafe static="true" instance="true"/>
	/// <elements>
	///		<element name="(Constructors)" access="public"/>
	///		<element name="(Constructors)" access="protected"/>
	///		<element name="CreateMailBoxList" access="protected"/>
	///		<element name="FromBodySource" access="protected" override="true"/>
	///		<element name="MailBoxList" access="public"/>
	///		<element name="ToBodySource" access="protected" override="true"/>
	///	</elements>
	[Serializable()]
	public class MIMEMailBoxListHeaderField
		: MIMEHeaderField, System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// Stays null until the body parses as a mailbox list; until then the base field body is
		/// used.
		/// </summary>
		private RFCMailBoxList _MailBoxList = null;

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="encoding">
		/// エンコーディング。このオブジェクトの文字列化や配列化のための
		/// 処理は、ここに示すエンコーディングの作法を利用して、実行される。
		/// </param>
		public MIMEMailBoxListHeaderField(System.Text.Encoding encoding)
			: base(encoding)
		{
		}

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="prototype">プロトタイプとされるヘッダフィールド</param>
		public MIMEMailBoxListHeaderField(RFCHeaderField prototype)
			: base(prototype)
		{
		}

		#region Serialization/Deserialization

		/// <summary>
		/// Override to the Constructor for Deserialization.
		/// </summary>
		/// <param name="info">シリアライズデータ</param>
		/// <param name="context">デシリアライズ･コンテキスト</param>
		protected MIMEMailBoxListHeaderField(
				System.Runtime.Serialization.SerializationInfo info,
				System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			// Restored as the concrete MIMEMailBoxList type that GetObjectData writes.
			_MailBoxList =
					(MIMEMailBoxList)info.GetValue("MailBoxList",
							typeof(MIMEMailBoxList));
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
			base.GetObjectData(info, context);
			// Written with the MIMEMailBoxList type that the deserializing constructor reads back.
			info.AddValue("MailBoxList", _MailBoxList, typeof(MIMEMailBoxList));
		}

		#endregion

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Base Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCHeaderField.FromBodySource"/></para>
		/// </remarks>
		protected override void FromBodySource(byte[] source)
		{
			RFCMailBoxList mailbox = CreateMailBoxList();
			// Leaves room on the first line for the field name, the colon and the following space;
			// with "From" and a limit of 76, this gives 70.
			mailbox.MaxLineLength = MaxLineLength - (NameSource.Length + 2);
			mailbox.MailBoxListSource = source;
			// A body that does not parse as a mailbox list is kept as a plain body instead of
			// raising an error, and replaces any list parsed before.
			if (mailbox.IsInitialized())
				_MailBoxList = mailbox;
			else
			{
				_MailBoxList = null;
				base.FromBodySource(source);
			}
		}

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Base Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCHeaderField.ToBodySource"/></para>
		/// </remarks>
		protected override byte[] ToBodySource()
		{
			// A parsed mailbox list wins over the raw body, so its own folding is used when the
			// field is written.
			if (_MailBoxList != null)
				return _MailBoxList.MailBoxListSource;
			return base.ToBodySource();
		}

		/// <summary>
		/// このインスタンスが表すメッセージヘッダフィールドの
		/// 電子メールボックスリストに特化した表現のためのオブジェクトを取得します。
		/// </summary>
		/// <value>
		/// このインスタンスが表すメッセージヘッダフィールドの電子メールボックス
		/// リストに特化した表現のためのオブジェクト
		/// </value>
		public RFCMailBoxList MailBoxList
		{
			get { return _MailBoxList; }
		}

		/// <summary>
		/// 電子メールボックスリストを生成します。
		/// </summary>
		/// <returns>電子メールボックスリスト</returns>
		protected virtual RFCMailBoxList CreateMailBoxList()
		{
			// Built with this field's encoding; a subclass can override this to supply a different
			// list type.
			return new MIMEMailBoxList(Encoding);
		}
	}
}
