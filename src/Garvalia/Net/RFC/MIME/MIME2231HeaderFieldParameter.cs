namespace Garvalia.Net.RFC.MIME
{
	using System;
	using System.Text;
	using System.Collections;
	using Garvalia;
	using Garvalia.Transform;
	using Garvalia.Operations;

	/// <summary>
	/// 表すは、 <c>MIME2231HeaderFieldParameter</c> クラスです。
	/// <para>Remarks</para>
	/// <para>(Public Members of Super Class)</para>
	/// <para>このクラスは、メッセージヘッダのパラメータを表す <c>RFCHeaderFieldParameter</c> 
	/// クラスを継承し、次に示す MIME 標準規格に基づく Web クラスの機能拡張を実装するために用いられます。</para>
	/// <list type="definition">
	///		<item>
	///			<description>MIME 標準規格</description>
	///			<description>
	///				<para>Reference:</para>
	///				<para><see href="ftp://ftp.freebsd.org/../rfc/rfc2231.txt">
	///						ftp://ftp.freebsd.org/../rfc/rfc2231.txt</see></para>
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
	///		<element name="AddSubParameter" access="public"/>
	///		<element name="Language" access="public"/>
	///		<element name="ToBodySource" access="protected" override="true"/>
	///		<element name="ToNameSource" access="protected" override="true"/>
	///		<element name="ToParameterSource" access="protected" override="true"/>
	///	</elements>
	[Serializable()]
	[AsCustomOperation()]
	public class MIME2231HeaderFieldParameter :
			RFCHeaderFieldParameter
	{
		/// <summary>
		/// Holds the raw parts of one split parameter in the order they were added; the first entry
		/// supplies the name and, when its name ends in "*", the charset and language.
		/// </summary>
		private IList _InnerParameters = new ArrayList();
		/// <summary>
		/// Set only while decoding the body; an empty language segment is stored as an empty string
		/// and reported as null.
		/// </summary>
		private string _Lang = null;

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="prototype">プロトタイプとされるヘッダフィールドパラメータ</param>
		public MIME2231HeaderFieldParameter(RFCHeaderFieldParameter prototype)
			: base(Encoding.ASCII)
		{
			// Only a name with "*" marks a split or extended parameter, so a plain parameter
			// cannot seed this type.
			if (prototype.Name.IndexOf("*") == -1)
				throw new NotSupportedException(StringProvider.GetString("5140110008"));
			// The prototype becomes the first part, so parts added later are appended after it and
			// joined in that order.
			_InnerParameters.Add(prototype);
		}

		#region Serialization/Deserialization

		/// <summary>
		/// Override to the constructor for Deserialization.
		/// </summary>
		/// <param name="info">Serialization data.</param>
		/// <param name="context">Deserialization context.</param>
		protected MIME2231HeaderFieldParameter(
				System.Runtime.Serialization.SerializationInfo info,
				System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			_InnerParameters =
					(IList)info.GetValue("InnerParameters",
					typeof(IList));
			// Stores the language alongside the parts, so a deserialized instance reports it
			// without decoding the body again.
			_Lang = info.GetString("Lang");
		}

		/// <summary>
		/// Override to GetObjectData.
		/// </summary>
		/// <param name="info">Serialization data.</param>
		/// <param name="context">Deserialization context.</param>
		public override void GetObjectData(
				System.Runtime.Serialization.SerializationInfo info,
				System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("InnerParameters", _InnerParameters);
			info.AddValue("Lang", _Lang);
		}

		#endregion

		/// <summary>
		/// ヘッダフィールドパラメータ値の言語を取得します。
		/// </summary>
		/// <value>ヘッダフィールドパラメータ値の言語</value>
		public string Language
		{
			get
			{
				// Treats an empty language segment, as in "us-ascii''abc", the same as no
				// language.
				if (string.Empty.Equals(_Lang))
					return null;
				return _Lang;
			}
		}

		/// <summary>
		/// このインスタンスにサブフィールドとしてのパラメータを追加します。
		/// </summary>
		/// <param name="prm">ヘッダフィールドパラメータ</param>
		public void AddSubParameter(RFCHeaderFieldParameter prm)
		{
			// The name must hold "*" here as well, so every stored part can be split into base
			// name and suffix.
			if (prm.Name.IndexOf("*") == -1)
				throw new ArgumentException(StringProvider.GetString("5140110008"));
			// Only a part with the same base name is accepted; for "title*1" the base is "title",
			// and it must equal this instance's Name.
			if (Name.Equals(prm.Name.Split('*')[0]))
				_InnerParameters.Add(prm);
			else
				throw new ArgumentException(StringProvider.GetString("5140110009"));
		}

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Base Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCHeaderFieldParameter.ToBodySource"/></para>
		/// </remarks>
		protected override byte[] ToBodySource()
		{
			// Extended values write a byte as "%" and two hex digits, so the percent sign replaces
			// the usual "=" escape character.
			Garvalia.Transform.QuotedPrintableTransform trans = new Garvalia.Transform.QuotedPrintableTransform();
			trans.EncodedChar = Ascii.Percent;
			if (_InnerParameters.Count > 0)
			{
				using (ByteBuffer buffer = new ByteBuffer())
				{
					for (int i = 0; i < _InnerParameters.Count; i++)
					{
						RFCHeaderFieldParameter prm = (RFCHeaderFieldParameter)_InnerParameters[i];
						// Only the first part carries the charset'language' prefix; the later
						// parts hold the value alone.
						if (i == 0)
						{
							using (ByteBuffer tempValue = new ByteBuffer(prm.BodySource))
							{
								using (ByteBuffer tempParamName = new ByteBuffer(prm.NameSource))
								{
									if (tempParamName.EndsWith(new byte[] { Ascii.Astarisk }))
									{
										// The value is split on the single quote into charset,
										// language and encoded text; for "utf-8'en'a%20b" this
										// gives "utf-8", "en" and "a%20b".
										ByteArrayCollection secParts = tempValue.Split(Ascii.Quote);
										// The charset of the prefix becomes this parameter's
										// encoding, so the joined bytes are read with it.
										Encoding = Encoding.GetEncoding(Encoding.ASCII.GetString(secParts[0]));
										_Lang = Encoding.ASCII.GetString(secParts[1]);
										byte[] actValue = trans.Decode(secParts[2]);
										buffer.Write(actValue);
									}
									else
										buffer.Write(prm.BodySource);
								}
							}
						}
						else
						{
							// A later part name with two "*", such as "title*2*", marks a
							// percent-encoded part; "title*2" is copied as it stands.
							if (prm.Name.Split('*').Length == 3)
								buffer.Write(trans.Decode(prm.BodySource));
							else
								buffer.Write(prm.BodySource);
						}
					}
					// The joined bytes of all parts form the whole value, in the order the parts
					// were added.
					return buffer.ReadAll();
				}
			}
			else
				return new byte[0];
		}

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Base Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCHeaderFieldParameter.ToNameSource"/></para>
		/// </remarks>
		protected override byte[] ToNameSource()
		{
			if (_InnerParameters.Count > 0)
			{
				RFCHeaderFieldParameter prm = (RFCHeaderFieldParameter)_InnerParameters[0];
				string[] names = prm.Name.Split('*');
				// Reports the base name before the first "*", so "title*0*" is shown as "title".
				return Encoding.ASCII.GetBytes(names[0]);
			}
			else
				return new byte[0];
		}

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Base Class)</para>
		/// <para><see cref="Garvalia.Net.RFC.RFCHeaderFieldParameter.ToParameterSource"/></para>
		/// </remarks>
		protected override byte[] ToParameterSource()
		{
			if (_InnerParameters.Count > 0)
			{
				using (ByteBuffer buffer = new ByteBuffer())
				{
					// Writes each part's own source back unchanged, so the split form is kept as
					// it was read; the parts are separated by ";".
					foreach (RFCHeaderFieldParameter prm in _InnerParameters)
					{
						if (buffer.Length > 0)
							buffer.Write(RFCAscii.SemiColon);
						buffer.Write(prm.ParameterSource);
					}
					return buffer.ReadAll();
				}
			}
			else
				return new byte[0];
		}
	}
}
