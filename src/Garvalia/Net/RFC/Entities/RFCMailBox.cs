/*
 * Models a single mailbox and a list of them, converting each to and from bytes. A mailbox is an
 * optional display name followed by an address. RFCMailBox keeps the name in the base entity and
 * the address as an RFCAddrSpec. MailBoxSource splits or joins the two around angle brackets, and
 * FromBodySource decides whether body text is a valid address or instead becomes the name.
 * RFCMailBoxList splits comma-separated text into mailboxes made by CreateMailBox, ignoring commas
 * inside double quotes, and joins them back with a comma and folding whitespace. Both types pass
 * their MaxLineLength on to the objects they create.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

using Garvalia;



namespace Garvalia.Net.RFC.Entities
{
    #region RFCMailBox
    [Serializable]
    public class RFCMailBox
        : RFCNamedEntity
        , ISerializable
    {
        public RFCMailBox()
            : this( Encoding.ASCII )
        {
        }

        public RFCMailBox( string name , string addrSpec )
            : this( name , addrSpec , Encoding.ASCII )
        {
        }

        public RFCMailBox( string name , string addrSpec , Encoding encoding )
            : this( encoding )
        {
            Name = name;
            Body = addrSpec;
        }


        /// <summary>
        /// The parsed address; null means the body did not parse as an address. In that case
        /// ToMailBoxSource writes no angle brackets and ToBodySource falls back to the base body.
        /// </summary>
        private RFCAddrSpec	    _AddrSpec = null;


        public RFCMailBox( Encoding encoding )
            : base ( encoding )
        {
        }

        public RFCMailBox( RFCMailBox prototype )
            : base ( prototype )
        {
        }

        protected RFCMailBox( SerializationInfo info , StreamingContext context )
            : base( info , context )
        {
            // Restored from the "AddrSpec" entry that GetObjectData writes, because ToBodySource
            // reads the address from this field before anything held by the base.
            _AddrSpec = (RFCAddrSpec)info.GetValue( "AddrSpec" , typeof( RFCAddrSpec ) );
        }


        #region ISerializable Members

        public override void GetObjectData( SerializationInfo info , StreamingContext context )
        {
            base.GetObjectData( info , context );

            info.AddValue( "AddrSpec" , _AddrSpec , typeof( RFCAddrSpec ) );
        }

        #endregion //ISerializable Members


        public RFCAddrSpec    AddrSpec
        {
            get { return _AddrSpec; }
        }


        public byte[]	MailBoxSource
        {
            get { return ToMailBoxSource(); }
            set { FromMailBoxSource( value ); }
        }


        /// <summary>
        /// The output is the name source, an optional fold, then the body. Angle brackets surround
        /// the body only when an address was parsed, so a mailbox with an address and no name
        /// writes just "&lt;address&gt;".
        /// </summary>
        protected byte[]	ToMailBoxSource()
        {
            using( ByteBuffer buffer = new ByteBuffer() )
            {
                bool		mailbox		= false;

                if(     Name != null
                    &&  Name.Length > 0 )
                {
                    mailbox	= true;
                }

                if( mailbox )
                {
                    buffer.Write( NameSource );

                    // Folds before the body when the last line length plus the body length plus 2
                    // exceeds MaxLineLength. Example: with a limit of 78 and a line at 70, a
                    // 10-byte body gives 82 > 78 and folds, while a 6-byte body gives exactly 78
                    // and does not. No fold is added when the name already ends in folding
                    // whitespace.
                    if(     !buffer.EndsWith( RFCAscii.FoldingWhiteSpace )
                        &&  ( buffer.LastLineLength + ( BodySource.Length + 2 ) ) > MaxLineLength )
                    {
                        buffer.Write( RFCAscii.FoldingWhiteSpace );
                    }
                }

                if( _AddrSpec != null )
                    buffer.Write( new byte[]{ Ascii.LessThan } );

                if( Body != null && Body.Length > 0 )
                {
                    buffer.Write( BodySource );
                }

                if( _AddrSpec != null )
                    buffer.Write( Ascii.GreaterThan );

                return buffer.ReadAll();
            }
        }


        /// <summary>
        /// With a '&lt;', the bytes before it become the name, keeping any trailing space, and the
        /// bytes between '&lt;' and the next '&gt;' become the body; if no '&gt;' follows, only the
        /// name is set. Without a '&lt;', the whole source is the body. Example: for "Ann
        /// &lt;a@x&gt;", i is 4 and NameSource is "Ann ", and a '&gt;' at 8 gives 8 - 1 - 4 = 3
        /// body bytes, "a@x". Null or empty input changes nothing.
        /// </summary>
        protected void	FromMailBoxSource( byte[] source )
        {
            if( source != null && source.Length > 0 )
            {
                int			i		= -1;
                int			j		= -1;

                ByteBuffer	buffer	= new RFCByteBuffer( source );

                try
                {
                    if( ( i = buffer.Find( new byte[]{ Ascii.LessThan } , 0 ) ) != -1 )
                    {
                        NameSource	= buffer.Read( i );

                        buffer.Read( 1 );	// LessThan skip;

                        if( ( j = buffer.Find( new byte[]{ Ascii.GreaterThan } , i ) ) != -1 )
                        {
                            BodySource  = buffer.Read( j - 1 - i );
                        }
                    }
                    else
                    {
                        BodySource  = buffer.ReadAll();
                    }
                }
                finally
                {
                    if( buffer != null )
                        buffer.Dispose();
                }
            }
        }


        /// <summary>
        /// The base method is not called, so the body survives only through _AddrSpec. Text that
        /// does not give an initialized address, and any exception while parsing, leaves _AddrSpec
        /// null and stores the text as the name instead. Null or empty input changes nothing.
        /// </summary>
        protected override void FromBodySource( byte[] source )
        {
            try
            {
                if( source != null && source.Length > 0 )
                {
                    using( ByteBuffer buffer = new ByteBuffer( source ) )
                    {
                        // Folded or broken addresses are unfolded by stripping CR, LF, space and
                        // tab bytes before parsing. Input in which neither byte sequence is found
                        // is parsed as given.
                        if( -1 != buffer.Find( RFCAscii.FoldingWhiteSpace , 0 )
                            || -1 != buffer.Find( new byte[]{ Ascii.CR, Ascii.LF, Ascii.HT } , 0 ) )
                        {
                            buffer.Strip( new byte[]{ Ascii.CR, Ascii.LF, Ascii.SP, Ascii.HT } );

                            source  = buffer.ReadAll();
                        }
                    }

                    RFCAddrSpec	    addrspec    = CreateAddrSpec();

                    addrspec.AddrSpecSource = source;

                    if( addrspec.IsInitialized() )
                    {
                        _AddrSpec       = addrspec;
                    }
                    else
                    {
                        _AddrSpec       = null;
                        NameSource      = source;
                    }
                }
            }
            catch
            {
                _AddrSpec   = null;
                NameSource	= source;
            }
        }


        /// <summary>
        /// Prefers the parsed address's own source, so the body is written as RFCAddrSpec renders
        /// it rather than as it was read.
        /// </summary>
        protected override byte[]   ToBodySource()
        {
            if( _AddrSpec != null )
                return _AddrSpec.AddrSpecSource;

            return base.ToBodySource();
        }


        protected override byte[]   EncodeName( byte[] value )
        {
            SetRFCParseNameFlags( RFCParseModeFlags.ParseFolding );

            return base.EncodeName( value );
        }


        protected override byte[]   DecodeName( byte[] value )
        {
            SetRFCParseNameFlags( RFCParseModeFlags.ParseFolding );

            return base.DecodeName( value );
        }


        /// <summary>
        /// The address object gets this mailbox's MaxLineLength; it is public and virtual, so
        /// subclasses and callers can supply or build their own.
        /// </summary>
        public virtual RFCAddrSpec  CreateAddrSpec()
        {
            RFCAddrSpec mailbox  = new RFCAddrSpec();

            mailbox.MaxLineLength = MaxLineLength;

            return mailbox;
        }
    }
    #endregion


    #region RFCMailBoxList
    [Serializable]
    public class RFCMailBoxList
        : RFCListEntity
        , ISerializable
    {
        public RFCMailBoxList()
            : this( Encoding.ASCII )
        {
        }

        public RFCMailBoxList( Encoding encoding )
            : base ( encoding )
        {
        }

        public RFCMailBoxList( RFCMailBoxList prototype )
            : base ( prototype )
        {
        }

        protected RFCMailBoxList( SerializationInfo info , StreamingContext context )
            : base( info , context )
        {
        }

        #region ISerializable Members

        public override void GetObjectData( SerializationInfo info , StreamingContext context )
        {
            base.GetObjectData( info , context );
        }

        #endregion //ISerializable Members


        /// <summary>
        /// Read-only indexer; the list is changed through Add, Insert and Remove, or by setting
        /// MailBoxListSource.
        /// </summary>
        public RFCMailBox   this[int index]
        {
            get
            {
                return (RFCMailBox)List[index]; 
            }
        }

        /// <summary>
        /// Both accessors go straight to ToBodySource and FromBodySource, so setting this replaces
        /// every mailbox held.
        /// </summary>
        public byte[]   MailBoxListSource
        {
            get { return ToBodySource(); }
            set { FromBodySource( value ); }
        }


        /// <summary>
        /// Writes each member's MailBoxSource followed by a comma and folding whitespace, except
        /// after the last; an empty list gives no bytes.
        /// </summary>
        protected override byte[]   ToBodySource()
        {
            using( ByteBuffer buffer = new ByteBuffer() )
            {
                for( int n = 0 ; n < Count ; n++ )
                {
                    RFCMailBox  mailbox = this[n];

                    buffer.Write( mailbox.MailBoxSource );

                    if( n != ( Count - 1 ) )
                    {
                        buffer.Write( new byte[]{ Ascii.Comma } );
                        buffer.Write( RFCAscii.FoldingWhiteSpace );
                    }
                }

                return buffer.ReadAll();
            }
        }


        /// <summary>
        /// Each comma-separated piece has its leading whitespace trimmed before it is parsed as a
        /// mailbox. Empty pieces are still added. The parsed mailboxes replace those held before.
        /// </summary>
        protected override void FromBodySource( byte[] source )
        {
            List.Clear();
            if( source != null && source.Length > 0 )
            {
                ByteArrayCollection ByteArrays;

                using( ByteBuffer buffer = new RFCByteBuffer( source ) )
                {
                    // Commas between double quotes are skipped while splitting, so a quoted
                    // display name that contains a comma stays in one mailbox.
                    buffer.AddFindSkip( new ByteBuffer.Skip( Ascii.DoubleQuote, Ascii.DoubleQuote ) );
                    ByteArrays  = buffer.Split( new byte[]{ Ascii.Comma } );
                }

                foreach( byte[] bytes in ByteArrays )
                {
                    ByteBuffer  buffer  = new RFCByteBuffer( bytes );

                    try
                    {
                        buffer.LTrim();

                        RFCMailBox	mailbox    = CreateMailBox();

                        mailbox.MailBoxSource	= buffer.ReadAll();

                        Add( mailbox );
                    }
                    finally
                    {
                        if( buffer != null )
                            buffer.Dispose();
                    }
                }
            }
        }


        /// <summary>
        /// True once at least one mailbox is held, whether it was parsed or added directly.
        /// </summary>
        public bool IsInitialized()
        {
            return 0 < Count;
        }


	    protected virtual RFCMailBox	CreateMailBox()
	    {
		    RFCMailBox	mailbox	= new RFCMailBox( Encoding ); 

		    mailbox.MaxLineLength	= MaxLineLength;
		    
		    return mailbox;
	    }


        public int  Add(RFCMailBox value)
        {
            return List.Add(value);
        }

        public int  IndexOf(RFCMailBox value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, RFCMailBox value)
        {
            List.Insert(index, value);
        }

        public void Remove(RFCMailBox value)
        {
            List.Remove(value);
        }

        public bool Contains(RFCMailBox value)
        {
            return List.Contains(value);
        }
    }
    #endregion
}
