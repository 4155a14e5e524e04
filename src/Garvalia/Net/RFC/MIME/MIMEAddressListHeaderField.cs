namespace Garvalia.Net.RFC.MIME
{
	using System;
	using System.Text;
	using Garvalia.Net.RFC;
	using Garvalia.Net.RFC.Entities;
	using Garvalia.Net.RFC.MIME.Entities;

	/// <summary>
	/// 表すは、 <c>MIMEAddressListHeaderField</c> クラスです。
	/// <para>Remarks</para>
	/// <para>(Public Members of Super Classes)</para>
	/// <para>このクラスは、MIME(メール)メッセージのアドレスリストヘッダフィールド
	/// を表す <c>MIMEHeaderField</c> クラスを継承し、メッセージヘッダフィールドが
	/// アドレスリスト形式である場合に、それに特化したインスタンスとして機能するため
	/// に用いられます。</para>
	/// </summary>
	/// <preliminary/>
	/// <since>Garvalia.Net 1.0.853.2</since>
	/// <threadsafe static="true" instance="true"/>
	/// <elements>
	///		<element name="(Constructors)" access="public"/>
	///		<element name="(Constructors)" access="protected"/>
	///		<element name="AddressList" access="public"/>
	///		<element name="CreateAddressList" access="protected"/>
	///		<element name="FromBodySource" access="protected" override="true"/>
	///		<element name="ToBodySource" access="protected" override="true"/>
	///	</elements>
	[Serializable()]
	public class MIMEAddressListHeaderField
		: MIMEHeaderField, System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// Stays null until the body parses as an address list; until then the base field body is
		/// used.
		/// </summary>
		private RFCAddressList _AddressList = null;

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="encoding">
		/// エンコーディング。このオブジェクトの文字列化や配列化のための
		/// 処理は、ここに示すエンコーディングの作法を利用して、実行される。
		/// </param>
		public MIMEAddressListHeaderField(Encoding encoding)
			: base(encoding)
		{
		}

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="prototype">プロトタイプとされるヘッダフィールド</param>
		public MIMEAddressListHeaderField(RFCHeaderField prototype)
			: base(prototype)
		{
		}

		#region Serialization/Deserialization

		/// <summary>
		/// Override to the Constructor for Deserialization.
		/// </summary>
		/// <param name="info">シリアライズデータ</param>
		/// <param name="context">デシリアライズ･コンテキスト</param>
		protected MIMEAddressListHeaderField(
				System.Runtime.Serialization.SerializationInfo info,
				System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			// Restored as the concrete MIMEAddressList type that GetObjectData writes.
			_AddressList =
					(MIMEAddressList)info.GetValue("AddressList", typeof(MIMEAddressList));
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
			// Written with the MIMEAddressList type that the deserializing constructor reads back.
			info.AddValue("AddressList", _AddressList, typeof(MIMEAddressList));
		}

		#endregion

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Base Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCHeaderField.ToBodySource"/></para>
		/// </remarks>
		protected override byte[] ToBodySource()
		{
			// A parsed address list wins over the raw body, so its own folding is used when the
			// field is written.
			if (_AddressList != null)
				return _AddressList.AddressListSource;
			return base.ToBodySource();
		}

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Base Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCHeaderField.FromBodySource"/></para>
		/// </remarks>
		protected override void FromBodySource(byte[] source)
		{
			RFCAddressList addrlist = CreateAddressList();
			// Leaves room on the first line for the field name, the colon and the following space;
			// with a limit of 76 and "To", this gives 76 - 4 = 72.
			addrlist.MaxLineLength = MaxLineLength - (NameSource.Length + 2);
			addrlist.AddressListSource = source;
			// A body that does not parse as an address list is kept as an unstructured body
			// instead of raising an error, and replaces any list parsed before.
			if (addrlist.IsInitialized())
				_AddressList = addrlist;
			else
			{
				_AddressList = null;
				base.FromBodySource(source);
			}
		}

		/// <summary>
		/// このインスタンスが表すメッセージヘッダフィールドのアドレスリストに
		/// 特化した表現のためのオブジェクトを取得します。
		/// </summary>
		/// <value>
		/// このインスタンスが表すメッセージヘッダフィールドのアドレス
		/// リストに特化した表現のためのオブジェクト
		/// </value>
		public RFCAddressList AddressList
		{
			get { return _AddressList; }
		}

		/// <summary>
		/// アドレスリストを生成します。
		/// </summary>
		/// <returns>アドレスリスト</returns>
		protected virtual RFCAddressList CreateAddressList()
		{
			// Built with this field's current encoding; a subclass can override this to supply a
			// different list type.
			return new MIMEAddressList(Encoding);
		}
	}
}
