/*
 * Reads a whole file into an RFCMessage by setting its MessageSource. The path comes from the
 * first operation parameter. Parameters must be present and non-empty, and the target must be an
 * RFCMessage.
 */
using System;
using System.Text;
using System.Resources;
using System.IO;

using Garvalia.Operations;



namespace Garvalia.Net.RFC.RFCOperations
{
    /// <summary>
    /// Load from file.
    /// </summary>
    public class LoadFromFileOperation :
        CustomOperationBase
    {
        public override void Operate( Garvalia.Operations.IOperatable opr )
        {
            String		path				= null;

            Object[]		prms				= GetParameters();

            if( null == prms )
                throw new NullReferenceException( StringProvider.GetString( "1040110005" ) );

            if( prms.Length == 0 )
                throw new ArgumentException( StringProvider.GetString( "1040110006" ) , "prm" );

            // A first parameter that is not a string leaves path null, and the FileStream
            // constructor then throws.
            if( prms.Length > 0 &&
                prms[0] is String )
            {
                path = (String)prms[0];
            }

            RFCMessage  message         = opr as RFCMessage;

            if( null == message )
                throw new NotSupportedException( StringProvider.GetString( "1040110020" ) );

            // The file is opened outside the try, so a failure to open propagates without being
            // wrapped.
            Stream      stream          = new FileStream( path , FileMode.Open , FileAccess.Read );

            try
            {
                using( ByteBuffer buffer = new ByteBuffer() )
                {
                    int		tmp;

                    // Copies byte by byte until ReadByte returns -1 at end of file.
                    while( ( tmp = stream.ReadByte() ) != -1 )
                    {
                        buffer.Write( (byte)tmp );
                    }

                    message.MessageSource	= buffer.ReadAll();
                }
            }
            catch( IOException ex )
            {
                throw ex;
            }
            catch( Exception ex )
            {
                // Failures other than IOException, including errors raised while the message
                // parses its source, are wrapped with a resource-string message.
                throw new Exception( StringProvider.GetString( "1040110003" ) , ex );
            }
            finally
            {
                if( stream != null )
                {
                    stream.Close();

                    stream   = null;
                }
            }
        }
    }
}
