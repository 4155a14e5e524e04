/*
 * Parses and rebuilds one addr-spec. Setting AddrSpecSource calls FromBodySource, which splits the
 * bytes at the single "@" outside brackets, runs each half through an RFCTransform decode, and
 * stores the raw halves. ToBodySource joins them again. LocalPart and Domain turn the stored bytes
 * into text with the entity's Encoding. The two byte arrays are the only state here, and
 * serialization saves and restores both.
 */
using System;
using System.Runtime.Serialization;

using Garvalia.Transform;
using Garvalia;

namespace Garvalia.Net.RFC.Entities
{
	/// <summary>
	/// One addr-spec, local part and domain split at the "@".
	/// </summary>
	[Serializable]
	public class RFCAddrSpec : RFCEntity
    {
		////////////////////////
		#region === 생성,초기화 ===

        private byte[] _Domain         = null;
        /// <summary>
        /// Both fields stay null until a parse succeeds, and a successful parse sets them together.
        /// </summary>
        private byte[] _LocalPart      = null;
        
		public RFCAddrSpec() : base( System.Text.Encoding.ASCII )
		{
		}

        /// <summary>
        /// The given string becomes Body, which runs through FromBodySource and fills both parts.
        /// </summary>
        public RFCAddrSpec(string address)
            : base(address, System.Text.Encoding.ASCII)
        {
            
        }

		/// <summary>
		/// As described for RFCAddress, the base copy constructor sets Body, so the parts here are
		/// rebuilt by parsing rather than copied field by field.
		/// </summary>
		public RFCAddrSpec( RFCAddrSpec prototype ) : base( prototype )
		{
		}

		#region === Serialize/Deserialize ===

		protected RFCAddrSpec( SerializationInfo info,
								StreamingContext context )
								: base( info, context )
		{
            // The base state is restored first, then the two parts. The key names must match those
            // written in GetObjectData, or deserialization fails.
            this._LocalPart = (byte[])info.GetValue("LocalPart",
									typeof( byte[] ));
            this._Domain = (byte[])info.GetValue("Domain",
									typeof( byte[] ));
		}

		public override void GetObjectData(	SerializationInfo info,
										StreamingContext context )
		{
			base.GetObjectData( info, context );

            info.AddValue("LocalPart", this._LocalPart,
									typeof( byte[] ));
            info.AddValue("Domain", this._Domain, typeof(byte[]));
		}
		#endregion === end Serialize/Deserialize ===
		#endregion === end 생성,초기화 ===

        public String LocalPart
        {
            get
            {
                // This returns null, not an empty string, while nothing has been parsed.
                if ( this._LocalPart != null )
                {
                    return this.Encoding.GetString( _LocalPart );
                }
                return null;
            }
        }

        public String Domain
        {
            get
            {
                if ( this._Domain != null )
                {
                    return this.Encoding.GetString( _Domain );
                }
                return null;
            }
        }

        public byte[] AddrSpecSource
        {
            get
            {
                return ToBodySource();
            }
            set
            {
                FromBodySource(value);
            }
        }

        /// <summary>
        /// Null or empty input leaves both parts as they were. For example, "a@[x@y]" splits into
        /// "a" and "[x@y]" because the bracketed "@" is skipped.
        /// </summary>
        protected override void FromBodySource(byte[] source)
        {
            if ( source != null && source.Length > 0 )
            {
                using ( ByteBuffer buffer = new RFCByteBuffer( source ) )
                {
                    // An "@" inside brackets is skipped, so a bracketed domain literal does not
                    // split the address.
                    buffer.AddFindSkip( new ByteBuffer.Skip(
                                                            Ascii.LeftBracket,
                                                            Ascii.RightBracket) );
                    ByteArrayCollection parts = buffer.Split( Ascii.AtMark );

                    // Exactly one "@" outside brackets is accepted; none or several throw.
                    if ( parts.Count == 2 )
                    {
                        ITransform localPartTransform = new RFCTransform(RFCParseModeFlags.ParseLocalPart);
                        ITransform domainTransform = new RFCTransform(RFCParseModeFlags.ParseDomain);

                        // The decode results are discarded; the raw parts are stored, so only an
                        // exception from Decode has any effect.
                        localPartTransform.Decode( parts[0] );
                        domainTransform.Decode( parts[1] );

                        // The parts are assigned only after both decodes return, so a decode that
                        // throws leaves the earlier values in place.
                        this._LocalPart = parts[0];
                        this._Domain = parts[1];
                    }
                    else
                    {
                        // For example, "a@b@c" splits into three parts and "ab" into one, so both
                        // reach this throw.
                        throw new RFCException(
                                    StringProvider.GetString("5040500005"),
                                    "2822");
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds "local@domain" only when both parts are set; otherwise returns an empty array.
        /// </summary>
        protected override byte[] ToBodySource()
        {
            // If either part is null, the empty array below is returned instead of a half-built
            // address.
            if ( this._LocalPart != null && this._Domain  != null )
            {
                using ( ByteBuffer buffer = new ByteBuffer() )
                {
                    buffer.Write( this._LocalPart );
                    buffer.Write( Ascii.AtMark );
                    buffer.Write( this._Domain );

                    return buffer.ReadAll();
                }
            }
            return new Byte[ 0 ];
        }

        /// <summary>
        /// This checks the same condition ToBodySource uses to decide whether to produce output.
        /// </summary>
        public bool IsInitialized()
        {
            return ((this._LocalPart != null) && (this._Domain != null));
        }

        /// <summary>
        /// Body comes from the base class. For parsed "a@b" this returns "&lt;a@b&gt;".
        /// </summary>
        public String ToAngleAddr()
        {
            return "<" + Body + ">";
        }
	}
}
