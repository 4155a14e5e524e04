/*
 * Header field whose body may be followed by semicolon-separated parameters, kept as an ordered
 * list of RFCHeaderFieldParameter. FromBodySource splits the raw body at its first semicolon: the
 * part before goes to the base class and the rest to RFCHeaderFieldParameter.FromBytes.
 * ToHeaderFieldSource writes the base field, then each parameter after "; ", folding long lines.
 * Named parameters are found case-insensitively, nameless ones by exact body, and the list is
 * serialized under "Params".
 */
namespace Garvalia.Net.RFC
{
	using System;
	using System.Runtime.Serialization;
	using System.Collections;
	using System.Text;
	using Garvalia.Operations;

	/// <summary>
	/// <para>包含RFCParameter的類別。</para>
	/// </summary>
	/// <remarks>
	///	<para>
	///	依「RFC2822, section 3.2.5.」的定義，參數是指的是id(mailbox)、路徑(RFC2821)、日期時間(RFC2822)等RFC Header中有多個子欄位的形式。
	///	參數最多可以有兩個部份：前方是名稱，後方是本體(格式：名稱=本體)。但有一些參數只需要本體，例如：content-type會有:boundary，這個時候參數會完全被視為本體。
	///	</para>
	///	<para>
	///	RFC Header的類別有NunstructuredHeader類別、StructuredHeader類別，StructuredHeader類別有使用這個類別。因為NunstructuredHeader不允折疊，沒有參數。所以規為無結構RFC Header。
	///	</para>
	/// </remarks>
	[AsCustomOperation]
	[Serializable]
	public class RFCStructuredHeaderField : RFCHeaderField,ISerializable
	{
		#region Variables
		/// <summary>
		/// Insertion order is output order; a parameter whose Name is null is a nameless one.
		/// </summary>
		private IList _Params=new ArrayList();
		#endregion

		#region Constructors
		/// <summary>
		/// 存放可包含參數的RFCHeaderField。
		/// </summary>
		protected RFCStructuredHeaderField(Encoding encoding):base (encoding)
		{
		}

		public RFCStructuredHeaderField(RFCHeaderField prototype):base(prototype)
		{
			// Parameters are copied only from a structured prototype, as new objects with this
			// field's Encoding, so later changes do not reach the prototype's list.
			RFCStructuredHeaderField parameterHeader=prototype as RFCStructuredHeaderField;
			if(parameterHeader!=null)
				foreach (RFCHeaderFieldParameter param in parameterHeader.Parameters)
				{
					AddRFCHeaderFieldParameter(param.Name, param.Body);
				}
		}
		public RFCStructuredHeaderField(string name,string body,Encoding encoding):base(name,body, encoding)
		{
		}

		protected RFCStructuredHeaderField(SerializationInfo info, StreamingContext context):base(info,context)
		{
			_Params=(IList)info.GetValue("Params",typeof(ArrayList));

		}
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			info.AddValue("Params",_Params,typeof(ArrayList));
		}
		#endregion

		#region Properties
		/// <summary>
		/// 加入存放有參數的RFCHeaderField。
		/// </summary>
		protected virtual void AddRFCHeaderFieldParameter(RFCHeaderFieldParameter parameter)
		{
			// A null parameter is ignored.
			if(parameter!=null)
				_Params.Add(parameter);
		}
		protected void AddRFCHeaderFieldParameter(string name,string body)
		{
			AddRFCHeaderFieldParameter(new RFCHeaderFieldParameter(name,body,Encoding));
		}
		protected void AddRFCHeaderFieldParameter(RFCHeaderFieldParameter[] parameters)
		{
			if (parameters!=null)
				foreach (RFCHeaderFieldParameter param in parameters)
				{
					AddRFCHeaderFieldParameter(param);
				}
		}

		public RFCHeaderFieldParameter[] Parameters
		{
			get
			{
				// Returns a copy, so SetNamelessHeaderFieldParameterBody can remove from _Params
				// while looping over it.
				RFCHeaderFieldParameter[] param
					=(RFCHeaderFieldParameter[])Array.CreateInstance(typeof(RFCHeaderFieldParameter),_Params.Count);
				_Params.CopyTo(param,0);
				return param;
			}
		}
		#endregion

		#region HeaderFieldParameters Security Operation
		/// <summary>
		/// 取得參數本體。
		/// </summary>
		/// <param name="paramName"> [null]參數名稱。
		/// </param>
		/// <returns>
		/// paramName不存在回傳null。
		/// </returns>
		public string GetHeaderFieldParameterBody(string paramName)
		{
			RFCHeaderFieldParameter param=GetRFCHeaderFieldParameter(paramName);
			if (param!=null)			
				return param.Body;

			return null;
		}
		/// <summary>
		/// 取得無名稱參數的值
		/// </summary>
		public string GetNamelessHeaderFieldParameterBody(string body)
		{
			foreach (RFCHeaderFieldParameter param in Parameters)
			{
				// Works as a membership test: it returns the body of a nameless parameter whose
				// body equals the argument (case-sensitive), or null if there is none.
				if (param.Name==null  && param.Body.Equals(body))
				{
					return param.Body;					
				}
			}

			return null;
		}

		/// <summary>
		/// 設定沒有名稱的參數。
		/// </summary>
		public void SetNamelessHeaderFieldParameterBody(string body, bool remove)
		{
			foreach (RFCHeaderFieldParameter param in Parameters)
			{
				// A match is removed when remove is true and left alone otherwise. With no match,
				// remove stops here; without remove, a new nameless parameter is appended. Setting
				// "inline" twice therefore keeps one entry.
				if (param.Name==null  && param.Body.Equals(body))
				{
					if (remove)
						this._Params.Remove(param);
					return;
				}
			}
			if (remove) return;
			AddRFCHeaderFieldParameter(
				new RFCHeaderFieldParameter(null,body,Encoding));
		}

		public void SetNemelessHeaderFieldParameterBody(string body)
		{
			SetNamelessHeaderFieldParameterBody(body, false);
		}

		/// <summary>
		/// 設定參數本體。
		/// </summary>
		/// <param name="paramName">
		/// 參數名稱。
		/// </param>
		/// <param name="body">
		/// 參數本體。
		/// </param>
		/// <remarks>
		/// 若paramName不存在且create為true，會自動新增。
		/// </remarks>
		/// <exception cref="System.ArgumentException">
		/// paramName不存在且create為false。
		/// </exception>
		public void SetHeaderFieldParameterBody(string paramName, string body,bool create)
		{
			// The first parameter with that name is updated in place; otherwise create decides
			// between appending and throwing ArgumentException.
			RFCHeaderFieldParameter param = GetRFCHeaderFieldParameter(paramName);
			if (param!=null)
			{
				param.Body=body;
				return;
			}

			if (create)
			{
				AddRFCHeaderFieldParameter(new RFCHeaderFieldParameter(paramName,body,Encoding));
				return;
			}
			else throw new ArgumentException(
					StringProvider.GetString("5040210008"),"body");

		}

		public void SetHeaderFieldParameterBody(string paramName, string body)
		{
			SetHeaderFieldParameterBody(paramName, body, false);
		}

		public RFCHeaderFieldParameter GetRFCHeaderFieldParameter(string name)
		{
			// Nameless parameters are skipped and the first case-insensitive match wins, so
			// "Charset" finds "charset".
			foreach(RFCHeaderFieldParameter param in _Params)
				if (param.Name!=null && param.Name.ToLower().Equals(name.ToLower()))
					return param;

			return null;
		}
		#endregion

		#region HeaderField
		protected override void FromBodySource(byte[] source)
		{
			// These kinds keep their whole body in the base class and get no parameters.
			if (IsUnstructured || IsAddressList || IsMailBoxList || IsDateTime)
			{
				base.FromBodySource (source);
				return;
			}

			using (RFCByteBuffer rfcSource=new RFCByteBuffer(source))
			{
				// The first semicolon splits, with no skipping of quoted text at this stage. For
				// "text/plain; charset=us-ascii" the base gets "text/plain" and FromBytes gets "
				// charset=us-ascii".
				int index=rfcSource.Find(
					new byte[]{RFCAscii.SemiColon}, 0);
				if (index==-1)
				{
					base.FromBodySource (rfcSource.ReadAll());
				}
				else
				{
					base.FromBodySource(rfcSource.Read(index));

					// After reading up to the semicolon, at least that byte remains, so this holds
					// whenever one was found. A trailing semicolon leaves nothing for FromBytes,
					// and its null result adds nothing. Parsed parameters are appended to any
					// already held.
					if (rfcSource.RemainBytes>0)
					{
						//跳過「;」
						rfcSource.Read(1);
						AddRFCHeaderFieldParameter
							(RFCHeaderFieldParameter.FromBytes(
							rfcSource.Read(rfcSource.RemainBytes),
							Encoding));
					}
				}
			}
		}


		protected override byte[] ToHeaderFieldSource()
		{
			int writtenLength=0;
			
			ByteBuffer sourceBuffer=new ByteBuffer();
			sourceBuffer.Write(base.ToHeaderFieldSource());
			// The count starts with the whole base field, name included, so the first parameter
			// folds when the field line is already long.
			writtenLength=sourceBuffer.Length;

			foreach(RFCHeaderFieldParameter item in _Params)
			{
				sourceBuffer.Write(new byte[]{
					RFCAscii.SemiColon,
					RFCAscii.Space});
				writtenLength+=2;

				using (ByteBuffer paramBuffer=new ByteBuffer(item.ParameterSource))
				{
					// If "; " plus the parameter would pass 76 bytes, a folding white space is
					// inserted before it and the count restarts; the parameter written is then
					// counted.
					if (writtenLength+paramBuffer.Length>76)
					{
						// A parameter that already starts with CRLF gets no extra folding, and the
						// count is not reset.
						if (!paramBuffer.StartsWith(new byte[]{
							Ascii.CR,Ascii.LF}))
						{
							sourceBuffer.Write(
								RFCAscii.FoldingWhiteSpace);
							writtenLength=0;
						}
					}
					// For a 70-byte base field and a 10-byte parameter, the count is 72 after ";
					// ". Adding 10 gives 82, which exceeds 76, so folding is written, the count
					// resets to 0 and ends at 10.
					writtenLength+=paramBuffer.Length;
					sourceBuffer.Write(paramBuffer.ReadAll());
				}
			}

			return sourceBuffer.ReadAll();
		}

		#endregion
	}
}
