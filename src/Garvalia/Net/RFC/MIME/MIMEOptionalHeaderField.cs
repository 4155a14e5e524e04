namespace Garvalia.Net.RFC.MIME
{
	using System;
	using System.Text;

	/// <summary>
	/// 表すは、 <c>MIMEOptionalHeaderField</c> クラスです。
	/// <para>Remarks</para>
	/// <para>(Public Members of Super Classes)</para>
	/// <para>このクラスは、MIME(メール)メッセージの随意ヘッダフィールドを表す
	/// <c>MIMEHeaderField</c> クラスを継承し、メッセージヘッダフィールドが随意
	/// ヘッダフィールドである場合に、それに特化したインスタンスとして機能するために
	/// 用いられます。</para>
	/// <para>また、このクラスは、次に示す標準規格への準拠性を表現できます。</para>
	/// <list type="definition">
	///		<item>
	///			<description>INTER NET E-mail 標準規格 RFC2047</description>
	///			<description>
	///				<para>Reference:</para>
	///				<para><see href="http://www.isi.edu/in-notes/rfc2047.txt">
	///						http://www.isi.edu/in-notes/rfc2047.txt</see></para>
	///			</description>
	///		</item>
	/// </list>
	/// </summary>
	/// <preliminary/>
	/// <since>Garvalia.Net 1.0.853.2</since>
	/// <threadsafe static="true" instance="true"/>
	/// <elements>
	///		<element name="(Constructors)" access="public"/>
	///		<element name="(Constructors)" access="protected"/>
	///		<element name="IsUnstructured" access="public" override="true"/>
	///	</elements>
	[Serializable()]
	[Garvalia.Operations.AsCustomOperation()]
	public class MIMEOptionalHeaderField
		: MIMEHeaderField, System.Runtime.Serialization.ISerializable
	{
		#region Constructors and Destructor

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="prototype">プロトタイプとされるヘッダフィールド</param>
		public MIMEOptionalHeaderField(RFCHeaderField prototype)
			: base(prototype)
		{
		}

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="name">名称</param>
		/// <param name="body">記述値</param>
		/// <param name="encoding">記述値のエンコーディング</param>
		public MIMEOptionalHeaderField(string name, string body, Encoding encoding)
			: base(name, body, encoding)
		{
		}

		#endregion

		#region Serialization/Deserialization

		/// <summary>
		/// Override to the constructor for Deserialization.
		/// </summary>
		/// <param name="info">シリアライズデータ</param>
		/// <param name="context">デシリアライズ･コンテキスト</param>
		protected MIMEOptionalHeaderField(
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
		/// ヘッダフィールドの記述値が構造化を強要されないものであるかどうか
		/// を表す値を取得します。
		/// </summary>
		/// <value>
		/// このインスタンスが表すフィールドが構造化を強要されないかどうかを表す
		/// 真理値
		/// </value>
		public override bool IsUnstructured
		{
			// Optional fields are always treated as unstructured, so their bodies are never parsed
			// as address or mailbox lists.
			get { return true; }
		}
	}
}
