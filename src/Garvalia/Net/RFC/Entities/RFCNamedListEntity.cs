/*
 * Adds a name to a list entity and stores it as raw bytes, layered the same way the base stores
 * its body. Setting Name turns the string into bytes with Encoding, encodes them with an
 * RFCTransform built from the name parse flags, and stores the result as NameSource. Reading runs
 * the same steps in reverse. Only NameSource is serialized.
 */
using System;
using System.Runtime.Serialization;
using Garvalia;
using Garvalia.Transform;
using System.Text;

namespace Garvalia.Net.RFC.Entities
{
	[Serializable]
	public class RFCNamedListEntity : RFCListEntity
	{
		////////////////////////
		#region === 생성,초기화 ===
		private Byte[] _NameSource    = null;
		/// <summary>
		/// This field is not serialized, so a deserialized object goes back to ParseNone until
		/// SetRFCParseNameFlags is called again.
		/// </summary>
		private RFCParseModeFlags _RfcParseNameFlags = RFCParseModeFlags.ParseNone;
		
		protected RFCNamedListEntity( System.Text.Encoding encoding ) : base( encoding )
		{
		}

		protected RFCNamedListEntity( String name, String body,
				System.Text.Encoding encoding
									) : base( encoding )
		{
			Name = name;
			Body = body;
		}

		/// <summary>
		/// Copies through the base encoding constructor rather than the base copy constructor, so
		/// MaxLineLength, Name and Body are all copied here. The prototype's IsCloning is raised
		/// only while these values are read.
		/// </summary>
		public RFCNamedListEntity( RFCNamedListEntity prototype )
										: base( prototype.Encoding )
		{
			this.MaxLineLength = prototype.MaxLineLength;
			prototype.IsCloning  = true;	// 이중 copy를 방지함
			this.MaxLineLength = prototype.MaxLineLength;
			Name = prototype.Name;
			Body = prototype.Body;
			prototype.IsCloning  = false;	// 반드시 초기화를 실행해야 함
		}

		#region === Serialize/Deserialize ===

		protected RFCNamedListEntity( SerializationInfo info,
								StreamingContext context)
								: base( info, context )
		{
			this._NameSource = (Byte[])info.GetValue( "NameSource",
								typeof( Byte[] ) );
		}

		public override void GetObjectData( SerializationInfo info,
										StreamingContext context )
		{
			base.GetObjectData( info, context );
			info.AddValue( "NameSource", this._NameSource, 
							typeof( Byte[] ) );
		}
		#endregion === end Serialize/Deserialize ===
		#endregion === end 생성,초기화 ===

		////////////////////////
		#region === 프로퍼티,속성 ===
		public void SetRFCParseNameFlags( RFCParseModeFlags flags )
		{
			// EncodeName and DecodeName each build a transform from the current flags. Set the
			// flags before assigning Name; changing them later decodes the stored bytes with
			// different flags.
			this._RfcParseNameFlags = flags;
		}

		public Byte[] NameSource
		{
			get
			{
				return ToNameSource();
			}
			set
			{
				FromNameSource( value );
			}
		}

		protected virtual Byte[] ToNameSource()
		{
			if( this._NameSource != null )
			{
				return this._NameSource;
			}
			return new Byte[ 0 ];
		}

		protected virtual void FromNameSource( Byte[] source )
		{
			// An empty array is stored as null, and ToNameSource turns null back into an empty
			// array, so both read back the same.
			if( source != null && source.Length > 0 )
			{
				this._NameSource = source;
			}
			else
			{
				this._NameSource = null;
			}
		}

		protected byte[] NameBytes
		{
			get
			{
				 return DecodeName( NameSource );
			}
			set
			{
				NameSource = EncodeName( value );
			}
		}

		protected virtual Byte[] EncodeName( byte[] value )
		{
			if( value == null || value.Length <= 0 )
			{
				return new Byte[ 0 ];
			}
			ITransform transform =
						new RFCTransform( _RfcParseNameFlags );
			byte[] encoded = transform.Encode( value );
			return encoded;   
		}

		protected virtual Byte[] DecodeName( byte[] value )
		{
			if( value == null || value.Length <= 0 )
			{
				return new Byte[ 0 ];
			}
			ITransform transform =
						new RFCTransform( _RfcParseNameFlags );
			byte[] decoded = transform.Decode( value );
			return decoded;   
		}

		public String Name
		{
			get
			{
				return GetName();
			}
			set
			{
				SetName( value );
			}
		}

		/// <summary>
		/// With no name stored this returns an empty string, not null: the empty NameSource decodes
		/// to empty bytes, and Encoding.GetString gives "".
		/// </summary>
		protected virtual String GetName()
		{
			byte[] nameBytes = this.NameBytes;
			return this.Encoding.GetString( nameBytes );
		}

		protected virtual void SetName( string body )
		{
			// A null name is stored as the empty string, which in turn clears NameSource.
			this.NameBytes = this.Encoding.GetBytes(
						body != null ? body : string.Empty );
		}
		#endregion === end 프로퍼티,속성 ===
	}
}
