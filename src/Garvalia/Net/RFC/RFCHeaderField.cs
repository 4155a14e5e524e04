/*
 * Represents one message header field, a name and a body, and converts it to and from "name: body"
 * bytes. Reading the body picks a parse mode from the field's name and from whether a copy is in
 * progress, while writing always encodes the value as given. SetBody rejects multi-line values
 * whose continuation lines do not start with whitespace. FromBytes cuts a block of header bytes
 * into lines and parses each non-empty line as one field. The Is properties classify the field by
 * comparing its lower-cased name with fixed lists of header names.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Text;

using Garvalia.Operations;

namespace Garvalia.Net.RFC
{
    #region RFCHeaderField
    [Serializable]
    [AsCustomOperation]
    public class RFCHeaderField
        : RFCNamedEntity
        , ISerializable
        , ICloneable
    {
        #region RFCHeaderField

        protected	RFCHeaderField( Encoding encoding )
            : base( encoding )
        {
        }

        public RFCHeaderField( string name , string body , Encoding encoding )
            : base( name , body , encoding )
        {
        }

        public RFCHeaderField( RFCHeaderField prototype )
            : base ( prototype )
        {
        }

        protected RFCHeaderField( SerializationInfo info , StreamingContext context )
            : base( info , context )
        {
        }

        #region ISerializable Members

        public override void GetObjectData( SerializationInfo info , StreamingContext context )
        {
            base.GetObjectData( info , context );
        }

        #endregion //ISerializable Members

        #endregion


		protected override void	InitInstance()
		{
			// 78 is the line length RFC 2822 recommends, not counting CRLF.
			MaxLineLength   = 78;
		}

		virtual public bool	IsUnstructured
		{
		    get
		    {
		        // The name is lower-cased first, so "Subject" and "SUBJECT" both count; the other
		        // Is properties compare the same way.
		        string nl   = Name.ToLowerInvariant();

		        return    nl.Equals("subject")
				       || nl.Equals("comments");
		    }
		}


		virtual public bool	IsDateTime
		{
		    get
		    {
		        string nl   = Name.ToLowerInvariant();

		        return    nl.Equals("date")
				       || nl.Equals("recent-date");
		    }
		}


		virtual public bool		IsAddressList
		{
		    get
		    {
		        string nl   = Name.ToLowerInvariant();

		        return    nl.Equals("to")
				       || nl.Equals("cc")
				       || nl.Equals("bcc")
				       || nl.Equals("reply-to")
				       || nl.Equals("recent-to")
				       || nl.Equals("recent-cc")
				       || nl.Equals("recent-bcc");
		    }
		}


		virtual public bool		IsMailBoxList
		{
		    get
		    {
		        string nl   = Name.ToLowerInvariant();

		        return    nl.Equals("from")
				       || nl.Equals("sender")
				       || nl.Equals("recent-from")
				       || nl.Equals("recent-sender");
		    }
		}


		virtual public bool		IsMsgId
		{
		    get
		    {
		        string nl   = Name.ToLowerInvariant();

		        return    nl.Equals("message-id");
		    }
		}


		virtual public bool		IsMsgIdList
		{
		    get
		    {
		        string nl   = Name.ToLowerInvariant();

		        return    nl.Equals("references")
				       || nl.Equals("in-reply-to");
		    }
		}

        /// <summary>
        /// Every piece after the first CRLF must begin with a space or tab, marking it as a folded
        /// continuation; otherwise an RFCException tagged "2822" is thrown. Example: "a\r\n b"
        /// passes, and "a\r\nb" throws. The first piece is not checked.
        /// </summary>
        protected override byte[]   SetBody( string body )
        {
            byte[]  source  = base.SetBody( body );

            using( ByteBuffer   buffer = new ByteBuffer( source ) )
            {
                ByteArrayCollection CRLFs  = buffer.Split( new byte[]{ Ascii.CR , 
                                                                Ascii.LF } );

                for( int n = 0 ; n < CRLFs.Count ; n++ )
                {
                    byte[]  line  = CRLFs[n];
                    if(     n > 0 && 
                            !RFCAscii.IsLwsp_char( line[0] ) )
                    {
                        throw new RFCException( StringProvider.GetString( "5040210014" ), "2822" );
                    }
                }
            }

            return source;
        }

        /// <summary>
        /// Picks the mode in priority order. A prototype being copied is read with ParseNone, so
        /// its body transfers unchanged. Unstructured fields (subject, comments) are only unfolded,
        /// and all other fields are fully parsed. The flag is set on every call because it is
        /// stored state that EncodeBody resets.
        /// </summary>
        protected override byte[]   DecodeBody( byte[] value )
        {
            if( IsCloning )
            {
                SetRFCParseBodyFlags( RFCParseModeFlags.ParseNone );
            }
            else if( IsUnstructured )
            {
                SetRFCParseBodyFlags( RFCParseModeFlags.ParseFolding );
            }
            else
            {
                SetRFCParseBodyFlags( RFCParseModeFlags.ParseAll );
            }

            return base.DecodeBody( value );
        }

        /// <summary>
        /// The parse mode a read left behind is reset, so a new value is encoded as it is.
        /// </summary>
        protected override byte[]   EncodeBody( byte[] value )
        {
            SetRFCParseBodyFlags( RFCParseModeFlags.ParseNone );

            return base.EncodeBody( value );
        }

        protected override byte[]   DecodeName( byte[] value )
        {
            SetRFCParseNameFlags( RFCParseModeFlags.ParseFolding );

            return base.DecodeName( value );
        }

        #region HeaderFieldSource

        public byte[]	HeaderFieldSource
        {
            get{ return ToHeaderFieldSource(); }
            set{ FromHeaderFieldSource( value ); }
        }

        /// <summary>
        /// Scans the bytes once. Whitespace before the name is skipped, the first colon ends the
        /// name, and the body starts at the first non-whitespace byte after it. Later colons stay
        /// in the body, whitespace between the name and the colon stays in the name, and trailing
        /// body whitespace is kept.
        /// </summary>
        protected virtual void	FromHeaderFieldSource( byte[] source )
        {
            int		nameStart	= -1;
            int		bodyStart	= -1;

            bool	nameStarted	= true;
            bool	coloned		= false;

            byte[]	nspace		= null;
            byte[]	bspace		= null;

            for( int n = 0 ; n < source.Length ; n++ )
            {
                if( !RFCAscii.IsLwsp_char( source[n] ) )
                {
                    if( nameStarted && nameStart == -1 )
                        nameStart	= n;

                    if( coloned && bodyStart == -1 )
                        bodyStart	= n;
                }

                if( source[n] == RFCAscii.Colon )
                {
                    if( nameStarted )
                    {
                        nspace	= new byte[n - nameStart];

                        Array.Copy( source , nameStart , nspace , 0 , n - nameStart );

                        nameStarted	= false;
                        coloned		= true;

                        bodyStart		= -1;
                    }
                }

                // At the last byte, n is bumped to an exclusive end, which also ends the loop.
                // Example: "Subject:  Hi" has length 12, its colon at 7 and its body start at 10,
                // so the body is 12 - 10 = 2 bytes, "Hi".
                if( n == source.Length - 1 )
                {
                    n++;

                    // Without a colon nspace is still null, so FromNameSource clears the name and
                    // the body is left as it was. A colon with nothing after it sets the name but
                    // no body.
                    FromNameSource( nspace );

                    if( coloned && bodyStart != -1 )
                    {
                        bspace = new byte[n - bodyStart];

                        Array.Copy( source , bodyStart , bspace , 0 , n - bodyStart );

                        if(	nspace.Length > 0 && bspace.Length > 0 )
                        {
                            FromBodySource( bspace );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always writes the name, a colon and one space, even when the body is empty.
        /// </summary>
        protected virtual byte[]	ToHeaderFieldSource()
        {
            using( ByteBuffer   buffer = new ByteBuffer() )
            {
                buffer.Write( ToNameSource() );
                buffer.Write( new byte[] { RFCAscii.Colon , RFCAscii.Space } );

                buffer.Write( ToBodySource() );

                return buffer.ReadAll();
            }
        }

        /// <summary>
        /// Each non-empty line returned by ReadLine becomes one field. The result is null, not an
        /// empty array, when no field was read.
        /// </summary>
        public static RFCHeaderField[] FromBytes( byte[] source , Encoding encoding )
        {
            IList           list    = new ArrayList();

            using( ByteBuffer buffer = new RFCByteBuffer( source ) )
            {
                byte[]	bytes;

                while( ( bytes = buffer.ReadLine() ) != null )
                {
                    if( bytes.Length > 0 )
                    {
                        RFCHeaderField  field   = new RFCHeaderField( encoding );

                        field.HeaderFieldSource = bytes;

                        list.Add( field );
                    }
                }
            }

            if( list.Count > 0 )
            {
                RFCHeaderField[]    fields  = (RFCHeaderField[])Array.CreateInstance( typeof( RFCHeaderField ) , list.Count );

                list.CopyTo( fields , 0 );

                list.Clear();

                return fields;
            }

            return null;
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// The clone is rebuilt by parsing this field's serialized bytes, not through the copy
        /// constructor.
        /// </summary>
        object System.ICloneable.Clone()
        {
            RFCHeaderField  clone   = new RFCHeaderField( Encoding );

            clone.HeaderFieldSource  = HeaderFieldSource;

            return clone;
        }
        #endregion
    }
	#endregion
}
