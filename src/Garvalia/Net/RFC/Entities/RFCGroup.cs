/*
 * Builds and parses a named group of mailboxes as bytes: a name, a colon, comma-separated
 * mailboxes and a closing semicolon. GroupSource calls ToGroupSource or FromGroupSource. Those
 * call ToBodySource and FromBodySource for the member part, which read and write each RFCMailBox
 * through its MailBoxSource. Name bytes go through EncodeName and DecodeName, which set the
 * folding parse mode on the inherited entity state before delegating. New members come from
 * CreateMailBox, so they carry this group's encoding and line length.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

using Garvalia;



namespace Garvalia.Net.RFC.Entities
{
    #region RFCGroup
    [Serializable]
    public class RFCGroup
        : RFCNamedListEntity
        , ISerializable
    {
        public RFCGroup()
            : this( Encoding.ASCII )
        {
        }

        protected   RFCGroup( string name , string body , Encoding encoding )
            : base ( name , body , encoding )
        {
        }

        public RFCGroup( string name , string body )
            : this( name , body , Encoding.ASCII )
        {
        }

        public  RFCGroup( Encoding encoding )
            : base ( encoding )
        {
        }

        public  RFCGroup( RFCGroup prototype )
            : base ( prototype )
        {
        }

        protected RFCGroup( SerializationInfo info , StreamingContext context )
            : base( info , context )
        {
        }

        #region ISerializable Members

        public override void GetObjectData( SerializationInfo info , StreamingContext context )
        {
            base.GetObjectData( info , context );
        }

        #endregion //ISerializable Members


        public byte[]   GroupSource
        {
            get { return ToGroupSource(); }
            set { FromGroupSource( value ); }
        }


        /// <summary>
        /// Writes nothing unless the group holds at least one mailbox and has a non-empty name, so
        /// an unnamed or memberless group serializes to the bytes of an empty buffer.
        /// </summary>
        protected byte[]    ToGroupSource()
        {
            byte[]  bodysource;

            using( ByteBuffer buffer = new ByteBuffer() )
            {
                if(     Count > 0
                    &&  Name != null
                    &&  Name.Length > 0 )
                {
                    bodysource  = ToBodySource();

                    buffer.Write( NameSource );
                    buffer.Write( new byte[]{ Ascii.Colon } );
                    // Adds a fold after the colon when the current line length plus the body
                    // length plus 2 exceeds MaxLineLength - 2. Example: with a limit of 78, a line
                    // already 10 long and a 70-byte body, 10 + 72 = 82 > 76, so the body starts on
                    // a folded line. The EndsWith check stops a second fold after a name that
                    // already ends in folding whitespace.
                    if( !buffer.EndsWith( RFCAscii.FoldingWhiteSpace )
                        && ( buffer.LastLineLength + ( bodysource.Length + 2 ) ) > ( MaxLineLength - 2 ) )
                    {
                        buffer.Write( RFCAscii.FoldingWhiteSpace );
                    }
                    buffer.Write( bodysource );
                    buffer.Write( Ascii.SemiColon );
                }

                return buffer.ReadAll();
            }
        }


        /// <summary>
        /// Nothing changes for null or empty input, or when there is no colon. Otherwise the bytes
        /// before the first colon become the name; for "Team:a@x;" the colon is at 4, so NameSource
        /// is "Team".
        /// </summary>
        protected void    FromGroupSource( byte[] source )
        {
            if( source != null && source.Length > 0 )
            {
                using( RFCByteBuffer    rfcbuffer = new RFCByteBuffer( source ) )
                {
                    int i       = -1;
                    int coloni  = -1;

                    if( ( coloni = rfcbuffer.Find( new byte[]{ Ascii.Colon } , 0 ) ) != -1 )
                    {
                        NameSource = rfcbuffer.Read( coloni );

                        rfcbuffer.Read( 1 );    //: skip

                        // The semicolon search starts at the colon's index, and the i - coloni
                        // bytes read may end with the semicolon itself. FromBodySource removes one
                        // trailing semicolon before splitting. With no semicolon, only the name is
                        // set.
                        if( ( i = rfcbuffer.Find( new byte[]{ Ascii.SemiColon } , coloni ) ) != -1 )
                        {
                            BodySource = rfcbuffer.Read( i - coloni );
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Joins each member's MailBoxSource with a comma and folding whitespace, with nothing
        /// after the last; a group with no members gives no bytes.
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


        protected override void FromBodySource( byte[] source )
        {
            if( source != null && source.Length > 0 )
            {
                using( ByteBuffer buffer = new ByteBuffer( source ) )
                {
                    // Only a single trailing semicolon is removed, so a body read with its closing
                    // semicolon parses the same as one read without it.
                    if( buffer.EndsWith( new byte[]{ Ascii.SemiColon } ) )
                        source  = buffer.Read( source.Length - 1 );
                }

                using( ByteBuffer   buffer = new RFCByteBuffer( source ) )
                {
                    // Each comma-separated piece outside a quoted string becomes one mailbox,
                    // with leading whitespace trimmed.
                    buffer.AddFindSkip( new ByteBuffer.Skip( Ascii.DoubleQuote, Ascii.DoubleQuote ) );
                    ByteArrayCollection ByteArrays  = buffer.Split( new byte[]{ Ascii.Comma } );

                    foreach( byte[] bytes in ByteArrays )
                    {
                        RFCMailBox  mailbox = CreateMailBox();

                        using( ByteBuffer trimmed = new RFCByteBuffer( bytes ) )
                        {
                            trimmed.LTrim();
                            mailbox.MailBoxSource	= trimmed.ReadAll();
                        }

                        Add( mailbox );
                    }
                }
            }
        }


        /// <summary>
        /// The mode is stored on the entity, and the base call builds its transform from it, so it
        /// must be set first; DecodeName does the same for reads.
        /// </summary>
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
        /// Copies Encoding and MaxLineLength so each member folds at the same limit as the group;
        /// it is virtual so a subclass can return its own mailbox type.
        /// </summary>
        protected virtual RFCMailBox    CreateMailBox()
        {
            RFCMailBox  mailbox  = new RFCMailBox( Encoding );

            mailbox.MaxLineLength = MaxLineLength;

            return mailbox;
        }


        public RFCMailBox    this[int index]
        {
            get{ return (RFCMailBox)List[index]; }
            set{ List[index] = value; }
        }

        public int      Add(RFCMailBox value)
        {
            return List.Add(value);
        }

        public int      IndexOf(RFCMailBox value)
        {
            return List.IndexOf(value);
        }

        public void     Insert(int index, RFCMailBox value)
        {
            List.Insert(index, value);
        }

        public void     Remove(RFCMailBox value)
        {
            List.Remove(value);
        }

        public bool     Contains(RFCMailBox value)
        {
            return List.Contains(value);
        }
    }
    #endregion
}	
