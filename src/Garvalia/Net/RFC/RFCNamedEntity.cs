/*
 * Adds a name to an RFC entity and stores it as encoded bytes in _NameSource. Setting Name turns
 * the string into bytes with Encoding and passes them through EncodeName. Reading it goes back
 * through DecodeName. Both build an RFCTransform from _RfcParseNameFlags, which subclasses set
 * through SetRFCParseNameFlags just before delegating.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

using Garvalia.Transform;
using Garvalia.Operations;


namespace Garvalia.Net.RFC
{
    #region RFCNamedEntity

	[Serializable]
	public abstract class	RFCNamedEntity
		: RFCEntity
		, IRFCNamedEntity
	{


        protected RFCNamedEntity( RFCNamedEntity prototype )
            : this( prototype.Encoding )
        {
            if( prototype == null )
                throw new GarvaliaException( StringProvider.GetString( "5040210001" ) );

            // While the prototype is marked as cloning, subclasses such as RFCHeaderField read its
            // body without parsing. MaxLineLength is copied before Name and Body.
            prototype.IsCloning     = true;

            MaxLineLength   = prototype.MaxLineLength;
            Name            = prototype.Name;
            Body            = prototype.Body;

            prototype.IsCloning     = false;
        }


        private byte[]                  _NameSource = null;
        /// <summary>
        /// Stays in force until changed, so every later transform uses the last mode set.
        /// </summary>
        private RFCParseModeFlags     _RfcParseNameFlags = RFCParseModeFlags.ParseNone;


		protected RFCNamedEntity( Encoding encoding )
			: base( encoding )
		{
		}

		protected RFCNamedEntity( string name , string body , Encoding encoding )
			: base( encoding )
		{
			Name    = name;
            Body    = body;
		}

		protected RFCNamedEntity( SerializationInfo info , StreamingContext context )
			: base( info , context )
		{
		    _NameSource = (byte[])info.GetValue( "NameSource" , typeof( byte[] ) );
		}

		public override void GetObjectData( SerializationInfo info , StreamingContext context )
		{
			base.GetObjectData( info , context );

			info.AddValue( "NameSource" , _NameSource , typeof( byte[] ) );
		}


        protected void  SetRFCParseNameFlags( RFCParseModeFlags flags )
        {
            _RfcParseNameFlags = flags;
        }


        public byte[]	NameSource
		{
			get{ return ToNameSource(); }
			set{ FromNameSource( value ); }
		}

		protected virtual byte[]    		ToNameSource()
		{
		    if( _NameSource != null )
		        return _NameSource;

			return new byte[0];
		}

		/// <summary>
		/// Null and empty sources both leave no name, and ToNameSource then returns an empty array,
		/// so the two cases look the same afterwards.
		/// </summary>
		protected virtual void				FromNameSource( byte[] source )
		{
			if( source != null && source.Length > 0 )
			{
				_NameSource = source;
			}
			else
			{
				_NameSource = null;
			}
		}


		protected byte[]	NameBytes
        {
    		get{ return DecodeName( NameSource ); }
    
    		set{ NameSource = EncodeName( value ); }
        }


        protected virtual byte[]    EncodeName( byte[] value )
        {
            if( value != null && value.Length > 0 )
            {
                ITransform  transform = new RFCTransform( _RfcParseNameFlags );

                return transform.Encode( value );
            }

            return new byte[0];
        }

        protected virtual byte[]    DecodeName( byte[] value )
        {
            if( value != null && value.Length > 0 )
            {
                ITransform  transform = new RFCTransform( _RfcParseNameFlags );

                return transform.Decode( value );
            }

            return new byte[0];
        }


		public string   Name
		{
		    get{ return GetName(); }

			set{ SetName( value ); }
		}


		protected virtual string			GetName()
		{
			byte[]	bytes	= NameBytes;

			return Encoding.GetString( bytes );
		}

		protected virtual void				SetName( string body )
		{
			// A null name is stored as an empty string, which clears the name.
			NameBytes	= ( Encoding.GetBytes( body != null ? body : string.Empty ) );
		}
	}
	#endregion
}
