/*
 * Base for a whole RFC message, held as an ordered header field collection plus a body inherited
 * from RFCEntity. Parsing MessageSource splits the raw bytes at the first empty line, refills the
 * collection through FromHeaderSource and AddHeaderField, and passes the rest to FromBodySource.
 * Writing joins HeaderSource, a CRLF and the body. AddHeaderField swaps generic fields for
 * specialised header classes, so the parameter methods can find RFCStructuredHeaderField instances
 * by name. After IDisposable.Dispose the collection is null.
 */
namespace Garvalia.Net.RFC
{
	using System;
	using System.Text;
	using System.Runtime.Serialization;
	using Garvalia;
	using Garvalia.Operations;



	/// <summary>
	///	<para>RFC訊息操作介面。</para>
	/// </summary>
	[AsCustomOperation]
	[RFCOperations.RFCOperation
		("Garvalia.Net.RFC.RFCOperations.SaveToFileOperation,"+
		"Garvalia.Net.RFC.RFCOperations.LoadFromFileOperation")]
	[Serializable()]
	public abstract class RFCMessage : RFCEntity, IRFCMessage,ICloneable,ISerializable,IDisposable
	{
        #region Variables
		/// <summary>
		/// 表頭欄位集合之物件參考
		/// </summary>
		/// <remarks>
		/// 用來管理RFC訊息中的表頭欄位
		/// </remarks>
		private RFCHeaderFieldCollection _InnerHeader=null;
		#endregion

        #region Constructors
		/// <summary>
		/// 預設建構子。
		/// </summary>
		public RFCMessage(Encoding encoding):base(encoding)
		{
			_InnerHeader=new RFCHeaderFieldCollection();
		}

		protected RFCMessage(SerializationInfo info, StreamingContext context):base(info,context)
		{
			_InnerHeader=(RFCHeaderFieldCollection)info.GetValue("InnerHeaders",typeof(RFCHeaderFieldCollection));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			info.AddValue("InnerHeaders",_InnerHeader,typeof(RFCHeaderFieldCollection));
		}
		#endregion

        #region Properties

		/// <summary>
		/// 取得或設定原始RFC訊息內容。
		/// </summary>
		/// <returns>
		/// 原始RFC訊息內容。
		/// </returns>
		public byte[] MessageSource
		{
			get
			{
				return ToMessageSource();
			}
			set
			{
				FromMessageSource(value);
			}
		}
		/// <summary>
		/// 表頭集合屬性。
		/// </summary>
		protected RFCHeaderFieldCollection InnerHeader
		{
			get
			{
				return _InnerHeader;
			}
		}

		/// <summary>
		/// 取得Header。
		/// </summary>
		/// <returns>
		/// Header的陣列。
		/// </returns>
		public RFCHeaderField[] Header
		{
			get
			{
				// Returns a copy, so callers cannot add or remove fields through it, and
				// EraceHeaderField can remove fields while looping over it.
				RFCHeaderField[] headers=new RFCHeaderField[InnerHeader.Count];

				for ( int i=0;i<InnerHeader.Count;i++)
				{
					headers[i]=InnerHeader[i];
				}
				return headers;

			}
		}
		/// <summary>
		/// 取得表頭原始資料。
		/// </summary>
		public byte[] HeaderSource
		{
			get
			{
				return ToHeaderSource();
			}
			set
			{
				FromHeaderSource(value);
			}
		}
		#endregion

        #region Methods

		#region Protected Methods
		protected virtual void FromMessageSource(byte[] source)
		{
			// Null or empty input leaves the message unchanged.
			if (source==null || source.Length==0) 
				return;

			//拆開表頭欄位和內容資訊
			for (int i=0;i<source.Length;i++)
			{
				// The header ends at the first CRLF CRLF. For "A: b\r\n\r\nhi" the match is at
				// i=4, so the header gets the 6 bytes "A: b\r\n", keeping its last CRLF, and the
				// body gets the 2 bytes "hi". The length check keeps i+3 inside the array.
				if (source.Length>i+3
					&& source[i]==RFCAscii.CR
					&& source[i+1]==RFCAscii.LF
					&& source[i+2]==RFCAscii.CR
					&& source[i+3]==RFCAscii.LF	)
				{
					byte[] header=new byte[i+2];
					byte[] body=new byte[source.Length-(i+4)];

					Array.Copy(source,0,header,0,i+2);
					Array.Copy(source,i+4,body,0,source.Length-(i+4));

					FromHeaderSource(header);
					FromBodySource(body);

					return;
				}
			}


			//No header
			FromBodySource(source);
		}

		protected virtual byte[] ToMessageSource()
		{
			using (ByteBuffer message=new ByteBuffer())
			{
				// With no fields the output is the body alone, with no leading CRLF.
				if(InnerHeader.Count>0)
				{
					message.Write(HeaderSource);
					message.Write(new byte[]{RFCAscii.CR,RFCAscii.LF});
				}

				message.Write(ToBodySource());

				return message.ReadAll();
			}
		}


		protected virtual void FromHeaderSource(byte[] source)
		{
			// A null source keeps the current fields; any other source, even one yielding no
			// fields, empties the collection first.
			if (source==null) return;

			// The parsed fields replace those the message held.
			InnerHeader.Clear();
			RFCHeaderField[] headers=RFCHeaderField.FromBytes(source,Encoding);

			if (headers!=null)
				foreach (RFCHeaderField header in headers)
				{					
					// Each field goes through AddHeaderField, so it is replaced by its specialised
					// class before being stored.
					AddHeaderField(header);
				}
		}


		protected virtual byte[] ToHeaderSource()
		{
			byte[] headers;

			// An empty array, not null, is returned when there are no fields.
			if(InnerHeader.Count>0)
			{
				using(ByteBuffer hdr=new ByteBuffer())
				{
					foreach(RFCHeaderField header in InnerHeader)
					{
						byte[] bHeader=header.HeaderFieldSource;

						hdr.WriteLine(bHeader);
					}

					headers = hdr.ReadAll();
				}

			}
			else
				return new byte[]{};

			return headers;
		}

		protected override byte[] SetBody(string body)
		{
			// Line breaks in the base result are normalised to CRLF. A CR not followed by LF gets
			// an LF, and an LF not preceded by CR gets a CR. So "a\nb" and "a\rb" both become
			// "a\r\nb", while "a\r\nb" stays as it is.
			byte[] temp=base.SetBody (body);

			using (ByteBuffer source=new ByteBuffer(temp))
			{
				using(ByteBuffer target=new ByteBuffer())
				{
					int data;

					while((data=source.ReadByte())!=-1)
					{
						byte character=(byte)data;

						if (character==Ascii.CR)
						{
							target.Write(character);
							if (source.GetNextByte()!=Ascii.LF)
								target.Write(Ascii.LF);
						}
						else if (character==Ascii.LF)
						{
							if (target.GetLast()!=Ascii.CR)
								target.Write(Ascii.CR);
							target.Write(character);
						}
						else
							target.Write(character);
					}
					return target.ReadAll();
				}
			}

		}
		#endregion


		#region Header Fileld Operation
		/// <summary>
		/// 建立RFCHeaderField。
		/// </summary>
		/// <param name="name">
		/// RFCHeaderField名稱。
		/// </param>
		/// <param name="body">
		/// RFCHeaderField本體。
		/// </param>
		/// <returns>
		/// RFCHeaderField。
		/// </returns>
		public virtual RFCHeaderField CreateHeaderField(string name, string body, Encoding encoding)
		{
			return new RFCHeaderField(name, body, encoding);
		}

		public RFCHeaderField CreateHeaderField(string name, string body)
		{
			return CreateHeaderField(name, body, this.Encoding);
		}

		/// <summary>
		/// 依表頭欄位名稱取得表頭欄位。
		/// </summary>
		/// <param name="name">
		/// RFCHeaderField名稱。
		/// </param>
		/// <returns>
		/// 表頭欄位；在集合中不存在時回傳null。
		/// </returns>
		public RFCHeaderField GetCustomHeaderField(string name)
		{
			if (InnerHeader!=null)
			{
				foreach (RFCHeaderField header in InnerHeader)
				{
					// Names match case-insensitively and the first match in collection order is
					// returned; name must not be null, since ToLower is called on it.
					if (header.Name.ToLower().Equals(name.ToLower()))
					
						return header;										
				}
			}

			return null;
		}


		/// <summary>
		/// 由標頭欄位集合中尋找欄位名稱，並取得欄位內容。
		/// </summary>
		/// <param name="name">
		/// 欄位名稱。
		/// </param>
		/// <returns>
		/// 欄位內容。
		/// </returns>
		/// <remarks>
		/// 欄位名稱不分大小寫。
		/// </remarks>
		public string GetHeaderFieldBody(string name)
		{
			if (InnerHeader!=null)
			{
				// Returns null when no field of that name is found.
				RFCHeaderField header=InnerHeader.HasHeader(name);
				if (header!=null)
					return header.Body ;
			}

			return null;
		}

		/// <summary>
		/// 由標頭欄位集合中尋找欄位名稱，並設定欄位內容。
		/// </summary>
		/// <param name="name">
		/// 欄位名稱。
		/// </param>
		/// <param name="body">
		/// 欄位內容。
		/// </param>
		/// <remarks>
		/// 欄位名稱不分大小寫。
		/// </remarks>
		public void SetHeaderFieldBody(string name,string body, bool create)
		{
			RFCHeaderField header=null;

			if (InnerHeader!=null)
			{
				// An existing field has its body replaced in place. Only when none exists does
				// create decide between adding a new field, through AddHeaderField so it is
				// specialised, and throwing ArgumentException.
				if ((header = InnerHeader.HasHeader(name))!=null)
				{
					header.Body = body;
					return;
				}
			}

			if (create)
			{
				AddHeaderField(CreateHeaderField(name, body, Encoding));
				return;
			}
			else 
				throw new ArgumentException(
					StringProvider.GetString("5040210003"),"name");
		}

		public void SetHeaderFieldBody(string name, string body)
		{
			// This overload never creates, so a missing field throws.
			SetHeaderFieldBody(name, body, false);
		}

		/// <summary>
		/// 取得RFCHeader參數。
		/// </summary>
		/// <param name="headerName">
		/// RFCHeader名稱。
		/// </param>
		/// <param name="paramName">
		/// RFCheader參數名稱。
		/// </param>
		/// <returns>
		/// headerName或paramName不存在時回傳null。
		/// </returns>
		
		public string GetHeaderFieldParameterBody(string headerFieldName,string paramName)
		{
			if(InnerHeader!=null)
			{
				// The as cast yields null both when the field is missing and when it is not an
				// RFCStructuredHeaderField; both cases return null.
				RFCStructuredHeaderField structuredHeader
					=InnerHeader.HasHeader(headerFieldName) as RFCStructuredHeaderField;

				if (structuredHeader!=null)
				{
					return structuredHeader.GetHeaderFieldParameterBody(paramName);
				}
			}
			return null;
		}

		/// <summary>
		/// 設定RFCHeaderField參數。
		/// </summary>
		/// <param name="headerName">
		/// RFCHeaderField名稱。
		/// </param>
		/// <param name="paramName">
		/// RFCheader參數名稱。
		/// </param>
		/// <param name="paramBody">
		/// 參數本體。
		/// </param>
		/// <exception cref="Garvalia.GarvaliaException">
		/// 無法找到指定的報頭欄位。
		/// </exception>
		
		public void SetHeaderFieldParameterBody(string headerFieldName, string paramName, 
			string paramBody, bool create)
		{
			if(InnerHeader!=null)
			{
				// create applies only to the parameter; a missing or unstructured header field
				// throws GarvaliaException in both branches.
				RFCStructuredHeaderField structuredHeader 
					= InnerHeader.HasHeader(headerFieldName) as RFCStructuredHeaderField;

				if (structuredHeader!=null)
				{
					structuredHeader.SetHeaderFieldParameterBody(paramName,paramBody, create);
					return;
				}
				else
					throw new GarvaliaException(
						StringProvider.GetString("5040210005"));
			}
			throw new GarvaliaException(
				StringProvider.GetString("5040210005"));
		}

		public virtual void AddHeaderField(RFCHeaderField header)
		{
			// Checks run in order. Message id, message id list and date-time apply to a field of
			// any type. The address-list, mailbox-list and structured cases apply only to a field
			// whose exact type is RFCHeaderField. So other subclasses, such as
			// RFCOptionalHeaderField, are otherwise stored as given, and unstructured plain fields
			// stay plain.
			if (header.IsMsgId)
				header=new RFCMsgIdHeaderField(header);				
			else if (header.IsMsgIdList)
				header=new RFCMsgIdListHeaderField(header);
			else if (header.IsDateTime)
				header=new RFCDateTimeHeaderField(header);
			else if (header.GetType().Equals(typeof(RFCHeaderField)))
			{
				if (header.IsAddressList)
					header=new RFCAddressListHeaderField(header);
				else if (header.IsMailBoxList)
					header=new RFCMailBoxListHeaderField(header);
				else if (!header.IsUnstructured)
					header=new RFCStructuredHeaderField(header);
			}

			InnerHeader.Add(header);
		}

		protected virtual void RemoveHeaderField(RFCHeaderField header)
		{
			// Removing a field that is not in the collection throws ArgumentException instead of
			// being ignored.
			if (InnerHeader!=null && InnerHeader.Contains(header))
				InnerHeader.Remove(header);
			else
				throw new ArgumentException(
					StringProvider.GetString("5040210005"),"header");
		}

		public void EraceHeaderField(string headerName)
		{
			// Every field with that name, compared case-insensitively, is removed; looping over
			// the Header copy keeps the removals from disturbing the enumeration.
			foreach (RFCHeaderField header in Header)
			{
				if (header.Name.ToLower().Equals(headerName.ToLower()))
				{
					RemoveHeaderField(header);
				}
			}
		}

		#endregion
		#endregion



        #region Interface Implement

		#region ICloneable 成員
		object System.ICloneable.Clone()
		{
			Type thisType=this.GetType();
			// Activator needs a public constructor on the runtime type that takes this message;
			// without one, CreateInstance throws MissingMethodException.
			return (RFCMessage)Activator.CreateInstance(thisType,new object[]{this});

		}
		#endregion

		#region IDisposable 成員
		void IDisposable.Dispose()
		{
			// From here InnerHeader is null: lookups that check it return null, and other header
			// access fails.
			_InnerHeader.Clear();
			_InnerHeader=null;
		}
		#endregion
		#endregion
	}
}
