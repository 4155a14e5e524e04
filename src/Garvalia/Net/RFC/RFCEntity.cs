/*
 * Base for RFC header entities. It holds an encoding, a maximum line length that starts at 76, and
 * a body kept as raw source bytes. The body passes through three layers: Body text to bytes by
 * Encoding (SetBody/GetBody), bytes to source by an RFCTransform built from the body parse flags
 * (EncodeBody/DecodeBody), and source to storage (FromBodySource/ToBodySource). Subclasses
 * override the storage layer to parse the source into their own parts, as RFCAddress does.
 * Serialization keeps the encoding's web name, the line length and the stored source.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using Garvalia;
using Garvalia.Transform;

namespace Garvalia.Net.RFC
{
	[Serializable]
	public abstract class RFCEntity : ObjectBase, IRFCEntity
	{
		////////////////////////////
		#region === 생성,초기화 ===

		protected RFCEntity( RFCEntity prototype ) : this( prototype.Encoding )
		{
			if( prototype == null )
			{
				throw new GarvaliaException( StringProvider.GetString( "5040210001" ) );
			}
			// MaxLineLength is copied before Body because subclasses such as RFCAddress build
			// child entities while parsing the body, and those children take the copied length.
			// Parse flags are not copied, so the body is encoded again with ParseNone.
			prototype.IsCloning = true;
			this.MaxLineLength = prototype.MaxLineLength;
			this.Body = prototype.Body;
			prototype.IsCloning = false;
		}

		private int    _MaxLineLength	= 76;
		private Byte[] _BodySource		= null;
		private Encoding _Encoding		= Encoding.ASCII;

		private	RFCParseModeFlags _RfcParseBodyFlags 
										= RFCParseModeFlags.ParseNone;

		/// <summary>
		/// True on a prototype only while a copy constructor is reading from it.
		/// </summary>
		private bool			_IsCloning			= false;
	
		protected RFCEntity( System.Text.Encoding encoding )
		{
			if( encoding == null )
			{
				throw new NullReferenceException( StringProvider.GetString( "5040110003" ) );
			}
			this.Encoding = encoding;
		}

		protected RFCEntity( String body, Encoding encoding ) : this( encoding )
		{
			this.Body = body;
		}

		#region === Serialize/Deserialize ===

		/// <summary>
		/// Fields are set directly, so an overriding FromBodySource is not called on restore. The
		/// parse flags are not stored and start as ParseNone.
		/// </summary>
		protected RFCEntity( SerializationInfo info, StreamingContext context )
							: base( info, context )
		{
			String encName   = info.GetString( "EncName" );
			this._MaxLineLength = info.GetInt32( "MaxLineLength" );
			// The encoding is rebuilt from the web name that GetObjectData wrote, for example
			// "utf-8" for UTF-8.
			this._Encoding      = Encoding.GetEncoding( encName );
			this._BodySource    = (Byte[])info.GetValue(
									"BodySource",
									typeof( Byte[] )
								   );
		}

		public override void GetObjectData(SerializationInfo info,
										StreamingContext context)
		{
			base.GetObjectData( info, context );
			String encName = this._Encoding.WebName;

			info.AddValue( "MaxLineLength",		this._MaxLineLength );
			info.AddValue( "EncName",			encName );
			info.AddValue( "BodySource",		this._BodySource,
													typeof( Byte[] )
								   );
		}

		#endregion === end Serialize/Deserialize ===
		#endregion === end 생성,초기화 ===

		////////////////////////////
		#region === 프로퍼티,속성 ===

		protected bool IsCloning
		{
			get
			{
				return this._IsCloning;
			}
			set
			{
				this._IsCloning = value;
			}
		}

		public int MaxLineLength
		{
			get
			{
				return this._MaxLineLength;
			}
			set
			{
				this._MaxLineLength = value;
			}
		}

		protected void SetRFCParseBodyFlags( RFCParseModeFlags flags )
		{
			this._RfcParseBodyFlags = flags;
		}

		/// <summary>
		/// Empty input skips the transform and returns a new empty array.
		/// </summary>
		protected virtual byte[] EncodeBody( byte[] value )
		{
			if( value == null || value.Length <= 0 )
			{
				return new Byte[ 0 ];
			}

			ITransform transform =
						new RFCTransform( this._RfcParseBodyFlags );
			byte[] encoded = transform.Encode( value );
			return encoded;
		}

		protected virtual byte[] DecodeBody( byte[] value )
		{
			if( value == null || value.Length <= 0 )
			{
				return new Byte[ 0 ];
			}
			ITransform transform =
						new RFCTransform( _RfcParseBodyFlags );
			byte[] decoded = transform.Decode( value );
			return decoded;
		}

		public byte[] BodySource
		{
			get
			{
				return ToBodySource();
			}
			set
			{
				FromBodySource( value );
			}
		}

		protected virtual byte[] ToBodySource()
		{
			if( this._BodySource != null )
			{
				return this._BodySource;
			}
			return new Byte[ 0 ];
		}

		protected virtual void FromBodySource( byte[] source )
		{
			// Empty input is stored as null, and ToBodySource turns null back into an empty array.
			if( source != null && source.Length > 0 )
			{
				this._BodySource = source;
			}
			else
			{
				this._BodySource = null;
			}
		}

		public Encoding Encoding
		{
			get
			{
				return this.GetEncoding();
			}
			set
			{
				SetEncoding( value );
			}
		}
		
		protected byte[] BodyBytes
		{
			get
			{
				return DecodeBody( BodySource );
			}
			set
			{
				BodySource = EncodeBody( value );
			}
		}

		/// <summary>
		/// Setting null or an empty string reads back as null: the empty bytes are stored as null,
		/// come back as an empty array, and GetBody maps empty to null.
		/// </summary>
		public String Body
		{
			get
			{
				return GetBody( BodyBytes );
			}
			set
			{
				BodyBytes = SetBody( value );
			}
		}

		protected virtual String GetBody( byte[] body )
		{
			if( body == null || body.Length == 0 )
			{
				return null;
			}
			else
			{
				return this.Encoding.GetString( body );
			}
		} 

		protected virtual byte[] SetBody( string body )
		{
			return this.Encoding.GetBytes( body != null ? body : string.Empty );
		}	


		/// <summary>
		/// Changing the encoding does not re-encode the stored body; later reads decode the same
		/// bytes with the new encoding.
		/// </summary>
		protected virtual void SetEncoding( Encoding encoding )
		{
			this._Encoding = encoding;
		}


		protected virtual Encoding GetEncoding()
		{
			return this._Encoding;
		}
		#endregion === end 프로퍼티,속성 ===
	
	}
}
