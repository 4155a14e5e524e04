namespace Garvalia.Net.RFC.MIME
{
	using System;
	using System.Text;
	using Garvalia;
	using Garvalia.Transform;
	using Garvalia.Operations;

	/// <summary>
	/// 表すは、 <c>MIMEHeaderFieldParameter</c> クラスです。
	/// <para>Remarks</para>
	/// <para>(Public Members of Super Class)</para>
	/// <para>このクラスは、メッセージヘッダのパラメータを表す <c>RFCHeaderFieldParameter</c> 
	/// クラスを継承し、日本語によるインターネットメッセージ･ボディを標準規格に基づいて
	/// 作成･送受信するための Web クラスの機能拡張を実装するために用いられます。</para>
	/// <list type="definition">
	///		<item>
	///			<description>INTERNET E-mail 標準規格 RFC1049</description>
	///			<description>
	///				<para>Reference: Post script format in RFC:</para>
	///				<para><see href="http://ds.internic.net/cgi-bin/ds_doc?INDEX%20H">
	///						http://ds.internic.net/cgi-bin/ds_doc?INDEX%20H</see></para>
	///				<para>Reference: ftp format in RFC:</para>
	///				<para><see href="ftp://ftp.freebsd.org/pub/FreeBSD/doc/en/books/faq/rfc-by-title.html">
	///						ftp://ftp.freebsd.org/pub/FreeBSD/doc/en/books/faq/rfc-by-title.html</see></para>
	///			</description>
	///		</item>
	///		<item>
	///			<description>MIME 標準規格 RFC2046</description>
	///			<description>
	///				<para>Reference: Document format:</para>
	///				<para><see href="http://www1.ietf.org/mail-archive/ietf-
	///						announce/Current/msg00619.html">http://www1.ietf.org/mail-
	///						archive/ietf-announce/Current/msg00619.html</see></para>
	///			</description>
	///		</item>
	/// </list>
	/// </summary>
	/// <preliminary/>
	/// <since>Garvalia.Net 1.0.1025.0</since>
	/// <threadsafe static="true" instance="true"/>
	/// <elements>
	///		<element name="(Constructors)" access="public"/>
	///		<element name="(Constructors)" access="protected"/>
	///		<element name="GetObjectData" access="public" override="true"/>
	///		<element name="DecodeBody" access="protected" override="true"/>
	///		<element name="EncodeBody" access="protected" override="true"/>
	///	</elements>
	[Serializable()]
	[AsCustomOperation()]
	public class MIMEHeaderFieldParameter : RFCHeaderFieldParameter
	{
		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="name">名称</param>
		/// <param name="body">記述値</param>
		/// <param name="encoding">
		/// エンコーディング。このオブジェクトの文字列化や配列化のための
		/// 処理は、ここに示すエンコーディングの作法を利用して、実行される。
		/// </param>
		public MIMEHeaderFieldParameter(string name, string body,
				Encoding encoding) : base(name, body, encoding)
		{
		}

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="prototype">プロトタイプとされるヘッダフィールドパラメータ</param>
		public MIMEHeaderFieldParameter(RFCHeaderFieldParameter prototype)
			: base(prototype)
		{
		}

		#region Serialization/Deserialization

		/// <summary>
		/// Override to the constructor for Deserialization.
		/// </summary>
		/// <param name="info">シリアライズデータ</param>
		/// <param name="context">デシリアライズ･コンテキスト</param>
		protected MIMEHeaderFieldParameter(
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
			base.GetObjectData(info, context);
		}

		#endregion

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Super Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCHeaderFieldParameter.EncodeBody"/></para>
		/// </remarks>
		protected override byte[] EncodeBody(byte[] value)
		{
			MIMETransform trans = new MIMETransform(Encoding);
			// Leaves room on a 76-column line for the name, the "=" and a space, and the CRLF; for
			// "charset" this is 76 - (7 + 2 + 2) = 65.
			return base.EncodeBody(
				trans.Encode(value, 76 - (NameSource.Length + 2 + 2)) // -2 : space of : and CRLF
			);
		}

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Super Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCHeaderFieldParameter.DecodeBody"/></para>
		/// </remarks>
		protected override byte[] DecodeBody(byte[] value)
		{
			ITransform trans = new MIMETransform(Encoding);
			// The transform may find the charset named in the encoded text.
			byte[] data = trans.Decode(base.DecodeBody(value));
			// Takes on the charset the transform found, so later conversions use the same charset
			// as the decoded value.
			Encoding = ((MIMETransform)trans).Encoding;
			return data;
		}
	}
}
