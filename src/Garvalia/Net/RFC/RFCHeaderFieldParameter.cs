/*
 * Represents one parameter of a structured header field body and converts it to and from raw
 * bytes. FromBytes splits a parameter section on semicolons and parses each piece through the
 * ParameterSource setter. That setter splits at the first equals sign into a name and a body; the
 * getter rebuilds name=body, or the bare body when there is no name. Decoding and encoding of the
 * two parts stay in the base class; the overrides here only choose the parse flags set just before
 * each base call.
 */
namespace Garvalia.Net.RFC
{
	using System;
	using System.Text;
	using System.Runtime.Serialization;
	using Garvalia.Net.RFC;
	using Garvalia.Operations;

	/// <summary>
	///	<para>RFC Header有多個參數時，將參數分開的類別。</para>
	/// </summary>
	/// <remarks>
	///	<para> 
	///	依「RFC2822, section 3.2.5.」的定義，參數是指的是id(mailbox)、路徑(RFC2821)、日期時間(RFC2822)等RFC Header中有多個子欄位的形式。
	///	</para>
	///	<para>
	///	參數最多可以有兩個部份：前方是名稱，後方是本體(格式：名稱=本體)。但有一些參數只需要本體，例如：content-type會有:boundary，這個時候參數會完全被視為本體
	///	</para>
	///	<para>
	///	RFC Header的類別有NunstructuredHeader類別、StructuredHeader類別，StructuredHeader類別有使用這個類別。因為NunstructuredHeader不允折疊，沒有參數。所以規為無結構RFC Header。
	///	</para>
	/// </remarks>
	[AsCustomOperation]
	[Serializable]
	public class RFCHeaderFieldParameter : RFCNamedEntity, ISerializable
	{
		/// <summary>
		/// When true, its initial value, DecodeBody turns on quoted-string, escaped-character,
		/// quoted-pair and quoted-printable decoding; when false, the body is decoded with no parse
		/// modes.
		/// </summary>
		private bool _EscapeEnabled = true;

		/// <summary>
		/// RFCHeaderParameter建構子。
		/// </summary>
		/// <param name="name">
		/// RFCHeaderParameter名稱。
		/// </param>
		/// <param name="body">
		/// RFCHeaderParameter本體。
		/// </param>
		public RFCHeaderFieldParameter(string name,string body,Encoding encoding)
			: base(name, body, encoding)
		{
		}

		/// <summary>
		/// Creates a parameter with no name or body yet; FromBytes uses it and then fills it
		/// through ParameterSource.
		/// </summary>
		protected RFCHeaderFieldParameter(Encoding encoding)
			: base(encoding)
		{
		}

		/// <summary>
		/// RFCHeaderParameter 複製建構子。
		/// </summary>
		/// <param name="prototype">
		/// RFCHeaderParameter原型物件。
		/// </param>
		public RFCHeaderFieldParameter(RFCHeaderFieldParameter prototype)
			: base(prototype.Encoding)
		{
			// IsCloning is raised on the prototype only while its Name and Body are read, and
			// lowered afterwards; the copy gets the prototype's encoding through the base
			// constructor.
			prototype.IsCloning = true;
			Name = prototype.Name;
			Body = prototype.Body;
			prototype.IsCloning = false;
		}

		protected RFCHeaderFieldParameter(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}


		/// <summary>
		/// 取得或設定參數原始資料。
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		/// 解析過程發生錯誤。
		/// </exception>
		public byte[] ParameterSource
		{
			get
			{
				// The bytes are rebuilt from the current name and body on each read rather than
				// kept from the last assignment.
				return ToParameterSource();
			}
			set
			{
				FromParameterSource(value);
			}
		}

		/// <summary>
		/// 設定參數原始資料。
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		/// 解析過程發生錯誤。
		/// </exception>
		protected virtual void FromParameterSource(byte[] source)
		{
			using (ByteBuffer parseBlock = new RFCByteBuffer(source))
			{
				// Only the first equals sign splits: "charset=utf-8" gives name "charset" and body
				// "utf-8", while "a=b=c" gives name "a" and body "b=c". The separator byte itself
				// is read past and dropped.
				int index=parseBlock.Find(new byte[]{Ascii.Equal}, 0);

				if (index!=-1)
				{
					NameSource = parseBlock.Read(index);
					parseBlock.Read(1);
					BodySource = parseBlock.Read(parseBlock.RemainBytes);
				}
				else
				{
					// With no equals sign the whole piece, such as "inline", becomes the body and
					// the name is set to null.
					NameSource = null;
					BodySource = parseBlock.ReadAll();
				}

			}

		}

		protected virtual byte[] ToParameterSource()
		{
			ByteBuffer parameterBlock = new ByteBuffer();

			// The name and equals sign are written only for a non-null, non-empty Name, so a
			// nameless parameter round-trips as its body alone.
			if (Name!=null && Name.Length>0)
			{
				parameterBlock.Write(NameSource);
				parameterBlock.Write(new byte[]{RFCAscii.Equal});
			}
			parameterBlock.Write(BodySource);

			return parameterBlock.ReadAll();
		}

		
		/// <summary>
		/// 將參數本體編碼。
		/// </summary>
		/// <param name="body">
		/// 參數本體。
		/// </param>
		/// <exception cref="System.ArgumentNullException">
		/// body不可為null。
		/// </exception>
		protected override byte[] EncodeBody(byte[] value)
		{
			// Only quoted-string handling is requested for encoding; the flag is set right before
			// delegating so the base encoder runs with it.
			SetRFCParseBodyFlags(RFCParseModeFlags.ParseQuotedString);

			return base.EncodeBody (value);

		}


		/// <summary>
		/// 將參數本體解碼。
		/// </summary>
		/// <param name="value"> 若值是ascii subset則會需要解碼。Quoted-printable等以=XX組成的會需要解碼。
		/// </param>
		/// <returns>
		/// 經解碼後的參數本體。
		/// </returns>
		protected override byte[] DecodeBody(byte[] value)
		{
			if (_EscapeEnabled)
			{
				//decode the quoted-printable.
				SetRFCParseBodyFlags(RFCParseModeFlags.ParseQuotedString
					| RFCParseModeFlags.ParseEscapedChar
					| RFCParseModeFlags.ParseQuotedPair
					| RFCParseModeFlags.ParseQuotedPrintable);
			}
			else
			{
				SetRFCParseBodyFlags(RFCParseModeFlags.ParseNone);
			}

			return base.DecodeBody (value);
		}

		/// <summary>
		/// 將參數名稱解碼。
		/// </summary>
		/// <param name="value"> 若值是ascii subset則會需要解碼。Quoted-printable等以=XX組成的會需要解碼。
		/// </param>
		/// <returns>
		/// 經解碼後的參數名稱。
		/// </returns>
		protected override byte[] DecodeName(byte[] value)
		{
			// Names are only unfolded; the quoted-string and quoted-printable modes used for
			// bodies do not apply to them.
			SetRFCParseNameFlags
				(RFCParseModeFlags.ParseFolding);
			return base.DecodeName (value);
		}



		/// <summary>
		/// 由原始資料建立參數陣列。
		/// </summary>
		public static RFCHeaderFieldParameter[] FromBytes(byte[] source,Encoding encoding)
		{
			System.Collections.IList paramList=new System.Collections.ArrayList();
			
			RFCByteBuffer data=new RFCByteBuffer(source);
			// Semicolons between double quotes, or between LeftBracket and RightBracket, are not
			// treated as separators, so charset="a;b"; format=flowed splits into two pieces, not
			// three.
			data.AddFindSkip(new ByteBuffer.Skip(Ascii.DoubleQuote,Ascii.DoubleQuote));
			data.AddFindSkip(new ByteBuffer.Skip(Ascii.LeftBracket,Ascii.RightBracket));

			ByteArrayCollection list =data.Split(new byte[]{RFCAscii.SemiColon});
			
			foreach (byte[] item in list)
			{
				// Zero-length pieces are skipped and produce no parameter.
				if (item.Length>0)
				{
					RFCHeaderFieldParameter parameter = 
						new RFCHeaderFieldParameter(encoding);

					parameter.ParameterSource=item;				
					
					paramList.Add(parameter);
				}
			}

			if (paramList.Count>0)
			{
				RFCHeaderFieldParameter[] param 
					= (RFCHeaderFieldParameter[])Array.CreateInstance(typeof(RFCHeaderFieldParameter), paramList.Count);
				paramList.CopyTo(param,0);
				return param;

			}
			else
			{
				// Callers get null rather than an empty array when no piece yields a parameter;
				// RFCStructuredHeaderField's array overload of AddRFCHeaderFieldParameter ignores
				// that null.
				return null;

			}
		}

	}
}
