/*
 * Parses and writes message identifiers of the form "<addr-spec>", and space-separated lists of
 * them. RFCMsgId's FromBodySource first hands the text to the base, then tries to read the part
 * between angle brackets as an RFCAddrSpec. On any failure it keeps the raw bytes, and
 * ToBodySource writes back whichever form it holds. RFCMsgIdList splits on spaces and keeps only
 * identifiers whose IsInitialized is true. It joins them with spaces and folds lines that would
 * run past MaxLineLength.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

using Garvalia;



namespace Garvalia.Net.RFC.Entities
{
    #region RFCMsgId
    [Serializable]
    public class RFCMsgId
        : RFCEntity
        , ISerializable
    {
        #region Fields
        /// <summary>
        /// Set only when the text between the brackets parsed to an initialized address, and null
        /// otherwise.
        /// </summary>
        private RFCAddrSpec   _AddrSpec;
	    /// <summary>
	    /// Raw bytes kept when parsing fails and returned by ToBodySource in place of a bracketed
	    /// address; it starts as an empty array.
	    /// </summary>
	    private	byte[]	_msgid = new byte[0];
        #endregion


        public RFCMsgId()
            : base ( Encoding.ASCII )
        {
        }

        /// <summary>
        /// The given text, such as "&lt;id@host&gt;", becomes Body and runs through FromBodySource.
        /// </summary>
        public RFCMsgId( string msgid )
            : base ( msgid , Encoding.ASCII )
        {
        }

        /// <summary>
        /// The prototype's identifier is copied through its body.
        /// </summary>
        public RFCMsgId( RFCMsgId prototype )
            : base ( prototype )
        {
        }

        /// <summary>
        /// The identifier is serialized as the base's body source and parsed again.
        /// </summary>
        protected RFCMsgId( SerializationInfo info , StreamingContext context )
            : base( info , context )
        {
            FromBodySource( base.ToBodySource() );
        }


        #region ISerializable Members

        public override void GetObjectData( SerializationInfo info , StreamingContext context )
        {
            base.GetObjectData( info , context );
        }

        #endregion //ISerializable Members

        #region Properties

        public byte[]   MsgIdSource
        {
            get { return ToBodySource(); }
            set { FromBodySource( value ); }
        }
        #endregion
        

        #region Methods
        /// <summary>
        /// The base call comes first, so the base body holds the text even when parsing fails. Each
        /// RFCException thrown below is caught by this method's own catch, so a malformed
        /// identifier never reaches the caller as an exception; it ends with _AddrSpec null and the
        /// source kept in _msgid. Null or empty input leaves both fields as they were.
        /// </summary>
        protected override void FromBodySource( byte[] source )
        {
            base.FromBodySource( source );
            try
            {
                if( source != null && source.Length > 0 )
                {
                    int     i   = -1;
                    int     j   = -1;
                    
                    using( ByteBuffer buffer = new RFCByteBuffer( source ) )
                    {
                        if( ( i = buffer.Find( new byte[]{ Ascii.LessThan } , 0 ) ) != -1 )
                        {
                            // Any bytes before the '<' are read past and discarded.
                            buffer.Read( i );

                            buffer.Read( 1 );	// LessThan skip;

                            // Example: for "<id@host>", i is 0 and '>' is found at 8, so 8 - 1 - 0
                            // = 7 bytes, "id@host", are parsed as the address.
                            if( ( j = buffer.Find( new byte[]{ Ascii.GreaterThan } , i ) ) != -1 )
                            {
                                RFCAddrSpec	addrspec    = new RFCAddrSpec();

                                addrspec.AddrSpecSource = buffer.Read( j - 1 - i );

                                if( addrspec.IsInitialized() )
                                {
                                    _AddrSpec       = addrspec;
                                }
                                else
                                {
                                    throw new RFCException(StringProvider.GetString("5040500006"));
                                }
                            }
                            else
                            {
                                throw new RFCException(StringProvider.GetString("5040500006"));
                            }
                        }
                        else
                        {
                            throw new RFCException(StringProvider.GetString("5040500006"));
                        }
                    }
                }
            }
            catch
            {
                _AddrSpec   = null;
                _msgid  = source;
            }
        }

        /// <summary>
        /// When an address was parsed, the output is rebuilt as '&lt;', the address source and
        /// '&gt;', so bytes that stood before the '&lt;' are not reproduced; otherwise the raw
        /// fallback bytes are returned.
        /// </summary>
        protected override byte[]   ToBodySource()
        {
            if( _AddrSpec != null )
            {
                using( ByteBuffer buffer = new ByteBuffer() )
                {
                    buffer.Write( Ascii.LessThan );
                    buffer.Write( _AddrSpec.AddrSpecSource );
                    buffer.Write( Ascii.GreaterThan );

                    return buffer.ReadAll();
                }
            }
            else
            {
                return _msgid;
            }
        }

        /// <summary>
        /// False for the raw-byte fallback, which is how RFCMsgIdList tells parsed identifiers from
        /// malformed ones.
        /// </summary>
        public bool IsInitialized()
        {
            return ( _AddrSpec != null ) && _AddrSpec.IsInitialized();
        }
        #endregion

	}
    #endregion


    #region RFCMsgIdList
    [Serializable]
    public class RFCMsgIdList
        : RFCListEntity
        , ISerializable
    {
        public RFCMsgIdList()
            : this( Encoding.ASCII )
        {
        }

        public RFCMsgIdList( Encoding encoding )
            : base ( encoding )
        {
        }

        public RFCMsgIdList( RFCMailBoxList prototype )
            : base ( prototype )
        {
        }

        protected RFCMsgIdList( SerializationInfo info , StreamingContext context )
            : base( info , context )
        {
        }

        #region ISerializable Members

        public override void GetObjectData( SerializationInfo info , StreamingContext context )
        {
            base.GetObjectData( info , context );
        }

        #endregion

        #region Properties

        public RFCMsgId     this[int index]
        {
            get{ return (RFCMsgId)List[index]; }
        }

        public byte[]   MsgIdListSource
        {
            get { return ToBodySource(); }
            set { FromBodySource( value ); }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Writes each identifier followed by a space, except the last. Folding whitespace goes
        /// before an identifier when the current line length plus its length exceeds MaxLineLength.
        /// Example: with a limit of 78 and a line at 60 including the trailing space, a 20-byte
        /// identifier gives 80 &gt; 78 and is folded, while an 18-byte one fits.
        /// </summary>
        protected override byte[]   ToBodySource()
        {
            using( ByteBuffer buffer = new ByteBuffer() )
            {
                for( int n = 0 ; n < Count ; n++ )
                {
                    RFCMsgId   msgid = this[n];

                    if(     ( buffer.LastLineLength + msgid.MsgIdSource.Length ) > MaxLineLength )
                    {
                        buffer.Write( RFCAscii.FoldingWhiteSpace );
                    }

                    buffer.Write( msgid.MsgIdSource );

                    if( n != ( Count - 1 ) )
                    {
                        buffer.Write( new byte[]{ Ascii.SP } );
                    }
                }

                return buffer.ReadAll();
            }
        }


        /// <summary>
        /// Splits on the space byte only. Empty pieces from repeated spaces are skipped, and
        /// identifiers that do not parse are dropped without an error. The list is not cleared
        /// here, so parsed identifiers are added after any already held.
        /// </summary>
        protected override void FromBodySource( byte[] source )
        {
            if( source != null && source.Length > 0 )
            {
                ByteArrayCollection ByteArrays;

                using( ByteBuffer buffer = new RFCByteBuffer( source ) )
                {
                    ByteArrays  = buffer.Split( Ascii.SP );
                }

                foreach( byte[] bytes in ByteArrays )
                {
                    if( bytes.Length > 0 )
                    {
                        RFCMsgId    msgid   = CreateMsgId();

                        msgid.MsgIdSource    = bytes;

                        if( msgid.IsInitialized() )
                            Add( msgid );
                    }
                }
            }
        }


        /// <summary>
        /// True when at least one identifier is held.
        /// </summary>
        public bool IsInitialized()
        {
            return 0 < Count;
        }


	    /// <summary>
	    /// Each identifier uses the default ASCII encoding and this list's MaxLineLength.
	    /// </summary>
	    public RFCMsgId	CreateMsgId()
	    {
		    RFCMsgId	    msgid	= new RFCMsgId(); 

		    msgid.MaxLineLength	    = MaxLineLength;
		    
		    return msgid;
	    }


        public int  Add(RFCMsgId value)
        {
            return List.Add(value);
        }

        public int  IndexOf(RFCMsgId value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, RFCMsgId value)
        {
            List.Insert(index, value);
        }

        public void Remove(RFCMsgId value)
        {
            List.Remove(value);
        }

        public bool Contains(RFCMsgId value)
        {
            return List.Contains(value);
        }
        #endregion
    }
    #endregion
}
