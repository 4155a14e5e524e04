namespace Garvalia.Net.RFC.MIME
{
	using System;
	using System.Text;
	using Garvalia;
	using Garvalia.Transform;
	using Garvalia.Net.RFC;
	using Garvalia.Net.RFC.MIME.ContentLoader;
	using Garvalia.Net.RFC.MIME.MIMEOperations;
	using Garvalia.Operations;

	/// <summary>
	/// 表すは、 <c>MIMEContentMessage</c> クラスです。
	/// <para>Remarks</para>
	/// <para>(Public Members of Super Class)</para>
	/// <para>このクラスは、MIME(マルチメディア･インターネット･メール)
	/// メッセージを表す <c>MIMEMessage</c> クラスを継承し、MIME標準規格に基づくインター
	/// ネットメッセージの表現機能を付与するために用いられます。この規格では、
	/// テキスト限定とは異なりメッセージ本体のバイナリデータとしての取扱いが
	/// 可能であり、画像等のバイナリデータをやり取りできます。</para>
	/// <para>このクラスは、次に示す標準規格への準拠性を表現できます。</para>
	/// <list type="definition">
	///		<item>
	///			<description>INTER NET E-mail 標準規格 RFC2045</description>
	///			<description>
	///				<para>Reference:</para>
	///				<para><see href="http://www.isi.edu/in-notes/rfc2045.txt">
	///						http://www.isi.edu/in-notes/rfc2045.txt</see></para>
	///			</description>
	///		</item>
	/// </list>
	/// </summary>
	/// <preliminary/>
	/// <date>$Date: 2005/05/03 08:01:46 $</date>
	/// <version>$Revision: 1.2 $</version>
	/// <since>Garvalia.Net 1.0.879.1</since>
	/// <threadsafe static="true" instance="true"/>
	/// <elements>
	///		<element name="(Constructors)" access="public"/>
	///		<element name="(Constructors)" access="protected"/>
	///		<element name="Allow8bitEncoding" access="public"/>
	///		<element name="BinaryBody" access="public"/>
	///		<element name="SetBody" access="protected" override="true"/>
	///		<element name="GetObjectData" access="public" override="true"/>
	///		<element name="AddHeaderField" access="public" override="true"/>
	///	</elements>
	[Serializable()]
	[MIMEOperation(
		"Garvalia.Net.RFC.MIME.MIMEOperations.SaveMessageBodyOperation," +
		"Garvalia.Net.RFC.MIME.MIMEOperations.GetMIMETypeOperation," +
		"Garvalia.Net.RFC.MIME.MIMEOperations.SaveBinaryBodyOperation"
	)]
	[AsCustomOperation()]
	public class MIMEContentMessage : MIMEMessage, System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// When false, text with non-ASCII bytes is declared as base64 instead of 8bit.
		/// </summary>
		private bool _Allow8bitEncoding = false;

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="encoding">
		/// エンコーディング。このオブジェクトの文字列化や配列化のための
		/// 処理は、ここに示すエンコーディングの作法を利用して、実行される。
		/// </param>
		public MIMEContentMessage(Encoding encoding)
			: base(encoding)
		{
		}

		/// <summary>
		/// Copies the prototype's encoding and source; ICloneable.Clone calls this.
		/// </summary>
		/// <param name="prototype">The message to copy.</param>
		public MIMEContentMessage(MIMEContentMessage prototype)
			: base(prototype)
		{
		}

		#region Serialization/Deserialization

		/// <summary>
		/// Override to the constructor for Deserialization.
		/// </summary>
		/// <param name="info">シリアライズデータ</param>
		/// <param name="context">デシリアライズ･コンテキスト</param>
		protected MIMEContentMessage(
				System.Runtime.Serialization.SerializationInfo info,
				System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			_Allow8bitEncoding =
					info.GetBoolean("Allow8bitEncoding");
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
			info.AddValue("Allow8bitEncoding", _Allow8bitEncoding);
		}

		#endregion

		/// <summary>
		/// 7ビット以上の文字コードの利用を宣言するかどうかを取得または設定します。
		/// </summary>
		/// <value>
		/// 7ビット以上の文字コードの利用を宣言するかどうかを、真理値で取得または
		/// 設定します。
		/// </value>
		public bool Allow8bitEncoding
		{
			get { return _Allow8bitEncoding; }
			set { _Allow8bitEncoding = value; }
		}

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Super Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCMessage.SetBody"/></para>
		/// </remarks>
		protected override byte[] SetBody(string body)
		{
			// Throws if no Content-Type is set, because ContentType is then null.
			string type = ContentType.ToLower();
			if (type.Equals("text/plain"))
			{
				// The tryout notice is added before the scan, so its bytes are checked as well and
				// always make the body non-empty.
				body +=
						"\r\n\r\n" +
						"This is Garvalia.Net.Mail Tryout Version.\r\n";
				if (body != null && body.Length > 0)
				{
					bool specialChar = false;
					byte[] data = Encoding.GetBytes(body);
					unsafe
					{
						// The scan stops at the first byte above 127, so one such byte is enough
						// to pick the transfer encoding.
						fixed (byte* pointer = &data[0])
						{
							byte* actPointer = pointer;
							for (int i = 0; i < data.Length; i++)
							{
								byte code = *actPointer;
								if (code > 127)
								{
									if (Allow8bitEncoding)
									{
										SetHeaderFieldBody(
											"Content-Transfer-Encoding",
											"8bit", true
										);
									}
									else
									{
										SetHeaderFieldBody(
											"Content-Transfer-Encoding",
											"base64", true
										);
									}
									specialChar = true;
									break;
								}
								actPointer += 1;
							}
						}
					}
					// A body that is pure ASCII is declared 7bit.
					if (!specialChar)
					{
						SetHeaderFieldBody(
							"Content-Transfer-Encoding", "7bit", true
						);
					}
				}
			}
			else if (type.Equals("text/html"))
				ContentTransferEncoding = "quoted-printable";
			return base.SetBody(body);
		}

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Base Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCMessage.AddHeaderField"/></para>
		/// </remarks>
		public override void AddHeaderField(RFCHeaderField header)
		{
			string name = header.Name.ToLower();
			// Only headers that begin with "content-" are kept on a content part; all others are
			// dropped without notice.
			if (name.StartsWith("content-"))
				base.AddHeaderField(header);
		}

		/// <summary>
		/// このメッセージの本文を、バイナリとして操作する場合に取得および設定します。
		/// 設定時は、記述形式について base64 エンコーディングを指定します。
		/// </summary>
		/// <value>このメッセージの本文のバイナリ</value>
		public byte[] BinaryBody
		{
			get { return base.BodyBytes; }
			set
			{
				// The transfer encoding is set before the bytes are stored, so the body is base64
				// encoded when written.
				SetHeaderFieldBody("Content-Transfer-Encoding", "base64", true);
				base.BodyBytes = value;
			}
		}
	}
}
