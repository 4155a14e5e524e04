namespace Garvalia.Net.RFC.MIME
{
	using System;
	using System.Text;
	using System.Collections;
	using Garvalia;
	using Garvalia.Transform;
	using Garvalia.Net.RFC;
	using Garvalia.Net.RFC.MIME.ContentLoader;
	using Garvalia.Net.RFC.MIME.MIMEOperations;

	/// <summary>
	/// 表すは、 <c>MIMEMessage</c> クラスです。
	/// <para>Remarks</para>
	/// <para>(Public Members of Super Class)</para>
	/// <para>このクラスは、MIME(マルチメディア･インターネット･メール)
	/// メッセージを表す <c>RFCMessage</c> クラスを継承し、MIME標準規格に基づくインター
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
	/// <date>$Date: 2005/03/26 13:56:01 $</date>
	/// <version>$Revision: 1.2 $</version>
	/// <since>Garvalia.Net 1.0.879.1</since>
	/// <threadsafe static="true" instance="true"/>
	/// <elements>
	///		<element name="(Constructors)" access="public"/>
	///		<element name="(Constructors)" access="protected"/>
	///		<element name="AddCustomContentLoader" access="public"/>
	///		<element name="ContentDescription" access="public"/>
	///		<element name="ContentTransferEncoding" access="public"/>
	///		<element name="ContentType" access="public"/>
	///		<element name="DecodeBody" access="protected" override="true"/>
	///		<element name="EncodeBody" access="protected" override="true"/>
	///		<element name="FromBodySource" access="protected" override="true"/>
	///		<element name="MIMEMessages" access="public"/>
	///		<element name="MIMEVersion" access="public"/>
	///		<element name="ToBodySource" access="protected" override="true"/>
	///	</elements>
	[Serializable()]
	[MIMEOperation(
			"Garvalia.Net.RFC.MIME.MIMEOperations.SaveMessageBodyOperation," +
			"Garvalia.Net.RFC.MIME.MIMEOperations.GetMIMETypeOperation"
	)]
	public class MIMEMessage : RFCMessage, IRFCMessage, System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// Loaders are tried in list order and the first one that reports Loadable wins, so the
		/// order sets the precedence.
		/// </summary>
		private IList _MIMEContentLoaders = new ArrayList();
		private MIMEMessageCollection _MIMEMessages = null;

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="encoding">
		/// エンコーディング。このオブジェクトの文字列化や配列化のための
		/// 処理は、ここに示すエンコーディングの作法を利用して、実行される。
		/// </param>
		public MIMEMessage(Encoding encoding)
				: base(encoding)
		{
			_MIMEMessages = new MIMEMessageCollection();
			_MIMEContentLoaders.Add(new TextContentLoader());
			_MIMEContentLoaders.Add(new ImageContentLoader());
			_MIMEContentLoaders.Add(new AudioContentLoader());
			_MIMEContentLoaders.Add(new ApplicationContentLoader());
			_MIMEContentLoaders.Add(new RFC822ContentLoader());
			// Multipart is placed last, after the five single-content loaders.
			_MIMEContentLoaders.Add(new MultipartContentLoader());
		}

		/// <summary>
		/// Copies the prototype's encoding and source; ICloneable.Clone calls this.
		/// </summary>
		/// <param name="prototype">The message to copy.</param>
		public MIMEMessage(MIMEMessage prototype)
				: this(prototype.Encoding)
		{
			this.MessageSource = prototype.MessageSource;
		}

		#region Serialization/Deserialization

		/// <summary>
		/// Override to the constructor for Deserialization.
		/// </summary>
		/// <param name="info">シリアライズデータ</param>
		/// <param name="context">デシリアライズ･コンテキスト</param>
		protected MIMEMessage(System.Runtime.Serialization.SerializationInfo info,
				System.Runtime.Serialization.StreamingContext context)
						: base(info, context)
		{
			_MIMEMessages =
					(MIMEMessageCollection)info.GetValue("MIMEMessages",
															typeof(MIMEMessageCollection));
			// Restores the loaders that were saved, including any custom loaders added earlier.
			_MIMEContentLoaders =
					(IList)info.GetValue("MIMEContentLoaders",
															typeof(ArrayList));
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
			info.AddValue("MIMEMessages", _MIMEMessages,
									typeof(MIMEMessageCollection));
			info.AddValue("MIMEContentLoaders", _MIMEContentLoaders,
												typeof(ArrayList));
		}

		#endregion

		/// <summary>
		/// 特定のコンテントの読み書きを担保するローダクラスを追加します。
		/// </summary>
		/// <param name="loader">コンテントローダ</param>
		public void AddCustomContentLoader(IMIMEContentLoader loader)
		{
			// Inserting at the front lets a custom loader run before every built-in loader.
			_MIMEContentLoaders.Insert(0, loader);
		}

		/// <summary>
		/// Content-Type 全体の値を取得します。
		/// </summary>
		/// <value>Content-Type 全体の値</value>
		public string ContentType
		{
			get { return GetHeaderFieldBody("Content-Type"); }
			set { SetHeaderFieldBody("Content-Type", value, true); }
		}

		/// <summary>
		/// MIME-Version の値を取得します。
		/// </summary>
		/// <value>MIME-Version の値</value>
		public string MIMEVersion
		{
			get { return GetHeaderFieldBody("MIME-Version"); }
			set { SetHeaderFieldBody("MIME-Version", value, true); }
		}

		/// <summary>
		/// Content-Transfer-Encoding の値を取得します。
		/// </summary>
		/// <value>Content-Transfer-Encoding の値</value>
		public string ContentTransferEncoding
		{
			get { return GetHeaderFieldBody("Content-Transfer-Encoding"); }
			set { SetHeaderFieldBody("Content-Transfer-Encoding", value, true); }
		}

		/// <summary>
		/// Content-ID の値を取得します。
		/// </summary>
		/// <value>Content-ID の値</value>
		public string ContentId
		{
			get { return GetHeaderFieldBody("Content-Id"); }
			set { SetHeaderFieldBody("Content-Id", value, true); }
		}

		/// <summary>
		/// Content-Description の値を取得します。
		/// </summary>
		/// <value>Content-Description の値</value>
		public string ContentDescription
		{
			get { return GetHeaderFieldBody("Content-Description"); }
			set { SetHeaderFieldBody("Content-Description", value, true); }
		}

		/// <summary>
		/// 追加的な本文情報を格納する MIMEメッセージのコレクションを表す
		/// オブジェクトを取得します。
		/// </summary>
		/// <value>
		/// 追加的な本文情報を格納する MIME メッセージのコレクションを表す
		/// オブジェクト
		/// </value>
		public MIMEMessageCollection MIMEMessages
		{
			get { return _MIMEMessages; }
		}

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Base Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCMessage.FromBodySource"/></para>
		/// </remarks>
		protected override void FromBodySource(byte[] source)
		{
			foreach (IMIMEContentLoader loader in _MIMEContentLoaders)
			{
				// Each loader is bound to this message before Loadable is checked, since that
				// check relies on the bound message.
				loader.SetMessage(this);
				if (loader.Loadable)
				{
					base.FromBodySource(loader.LoadToContent(source));
					return;
				}
			}
			// Used when no listed loader reports Loadable, so every body still goes through some
			// loader.
			IMIMEContentLoader defaultLoader = new DefaultMIMEContentLoader();
			defaultLoader.SetMessage(this);
			base.FromBodySource(defaultLoader.LoadToContent(source));
		}

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Base Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCMessage.ToBodySource"/></para>
		/// </remarks>
		protected override byte[] ToBodySource()
		{
			// Writing chooses its loader in the same order as reading, so a body written out can
			// be read back the same way.
			foreach (IMIMEContentLoader loader in _MIMEContentLoaders)
			{
				loader.SetMessage(this);
				if (loader.Loadable)
					return loader.LoadFromContent(base.ToBodySource());
			}
			IMIMEContentLoader defaultLoader = new DefaultMIMEContentLoader();
			defaultLoader.SetMessage(this);
			return defaultLoader.LoadFromContent(base.ToBodySource());
		}

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Base Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCMessage.EncodeBody"/></para>
		/// </remarks>
		protected override byte[] EncodeBody(byte[] value)
		{
			using (ByteBuffer dummy = new ByteBuffer())
			{
				RFCHeaderField cte = GetCustomHeaderField("content-transfer-encoding");
				if (cte != null)
				{
					ITransform trans = null;
					// Only base64 and quoted-printable are encoded here, matched without regard to
					// case; any other value leaves the body as it is.
					if (cte.Body.ToLower().Equals("base64"))
						trans = new Base64Transform();
					else if (cte.Body.ToLower().Equals("quoted-printable"))
						trans = new QuotedPrintableTransform();
					if (trans != null)
					{
						ByteBuffer buffer = new ByteBuffer(trans.Encode(value));
						ByteBuffer lineBuff = new ByteBuffer();
						while (buffer.RemainBytes > 0)
						{
							// Each line starts with up to 60 encoded bytes; base64 ends the line
							// at that point.
							lineBuff.Write(buffer.Read(60));
							if (trans is Base64Transform)
								lineBuff.WriteLine();
							if (trans is QuotedPrintableTransform)
							{
								// Quoted-printable copies up to four more bytes, while any are
								// left, but stops just before "=", so an escape sequence of "="
								// and two hex digits is never cut in two.
								int cnt = 0;
								while (buffer.RemainBytes > 0)
								{
									lineBuff.Write((byte)buffer.ReadByte());
									if (buffer.RemainBytes == 0)
										break;
									if (buffer.GetNextByte() == Ascii.Equal)
										break;
									if (cnt > 2)
										break;
									cnt++;
								}
								if (buffer.RemainBytes > 0)
								{
									// A soft break of "=" and CRLF is added only when more data
									// follows, so the last line does not end with a dangling "=".
									lineBuff.Write(new byte[] {Ascii.Equal,
											Ascii.CR, Ascii.LF});
								}
							}
						}
						return base.EncodeBody(lineBuff.ReadAll());
					}
				}
			}
			return base.EncodeBody(value);
		}

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Base Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCMessage.DecodeBody"/></para>
		/// </remarks>
		protected override byte[] DecodeBody(byte[] value)
		{
			RFCHeaderField cte = GetCustomHeaderField("content-transfer-encoding");
			// A Content-Transfer-Encoding field with a null body is treated as if no transfer
			// encoding were declared.
			if (cte != null && cte.Body != null)
			{
				string encoding = cte.Body.ToLower();
				ITransform trans = null;
				if (encoding.Equals("base64"))
					trans = new Base64Transform();
				else if (encoding.Equals("quoted-printable"))
					trans = new QuotedPrintableTransform();
				if (trans != null)
					return trans.Decode(base.DecodeBody(value));
			}
			return base.DecodeBody(value);
		}

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Base Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCMessage.CreateHeaderField"/></para>
		/// </remarks>
		public override RFCHeaderField CreateHeaderField(string name,
														string body,
														Encoding encoding)
		{
			return new MIMEHeaderField(name, body, encoding);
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
			// Header names are compared in lower case, so "Content-Type" and "content-type" take
			// the same branch.
			if (name.Equals("content-type"))
			{
				header = new ContentTypeHeaderField(header);
				// The message encoding follows the Content-Type field as soon as that field is
				// added.
				Encoding = header.Encoding;
			}
			else if (name.Equals("mime-version"))
				header = new MIMEVersionHeaderField(header);
			else if (name.Equals("content-transfer-encoding"))
				header = new ContentTransferEncodingHeaderField(header);
			else if (name.Equals("content-id"))
				header = new ContentIdHeaderField(header);
			else if (name.Equals("content-description"))
				header = new ContentDescriptionHeaderField(header);
			else if (name.StartsWith("content"))
				header = new MIMEContentHeaderField(header);
			else if (name.StartsWith("x-"))
				header = new MIMEOptionalHeaderField(header);
			else if (header.IsAddressList)
				header = new MIMEAddressListHeaderField(header);
			else if (header.IsMailBoxList)
				header = new MIMEMailBoxListHeaderField(header);
			else if (!(header is MIMEHeaderField))
				header = new MIMEHeaderField(header);
			// A header that is already a MIMEHeaderField and fits no other branch is added
			// unchanged.
			base.AddHeaderField(header);
		}

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Base Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCMessage.SetEncoding"/></para>
		/// </remarks>
		protected override void SetEncoding(Encoding encoding)
		{
			if (GetCustomHeaderField("Content-Type") != null)
			{
				string charset = GetHeaderFieldParameterBody("Content-Type",
																"charset");
				// The charset is rewritten only when it is missing or differs from the encoding's
				// web name, compared without regard to case, so a matching value stays as written.
				if (charset == null || !charset.ToLower().Equals(
						encoding.WebName.ToLower()))
				{
					SetHeaderFieldParameterBody("Content-Type", "charset",
								encoding.WebName, true);
				}
			}
			base.SetEncoding(encoding);
		}

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Base Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCMessage.GetEncoding"/></para>
		/// </remarks>
		protected override Encoding GetEncoding()
		{
			// A charset given in Content-Type overrides the base encoding, unless the platform
			// does not know its name.
			string name = GetHeaderFieldParameterBody("Content-Type", "charset");
			try
			{
				if (name != null)
					return Encoding.GetEncoding(name);
			}
			catch (ArgumentException)
			{
			}
			return base.GetEncoding();
		}
	}
}
