/*
 * Writes an RFCMessage's MessageSource bytes to the file named by the first operation parameter,
 * after the same parameter and target checks as the load operation.
 */
using System;
using System.Text;
using System.Resources;
using System.IO;

using Garvalia.Operations;

namespace Garvalia.Net.RFC.RFCOperations
{
    /// <summary>
    /// Save to file.
    /// </summary>
    public class SaveToFileOperation :
        CustomOperationBase
    {
        public override void Operate( Garvalia.Operations.IOperatable opr )
        {
            String	path                    = null;

            Object[]    prms                = GetParameters();

            if( null == prms )
                throw new NullReferenceException( StringProvider.GetString( "1040110005" ) );

            if( prms.Length == 0 )
                throw new ArgumentException( StringProvider.GetString( "1040110006" ) , "opr" );

            if( prms.Length > 0 &&
                prms[0] is String )
            {
                path = (String)prms[0];
            }

            RFCMessage  message     = opr as RFCMessage;

            if( null == message )
                throw new NotSupportedException( StringProvider.GetString( "1040110020" ) );

            // FileMode.Create makes a new file or truncates an existing one before the message
            // bytes are produced, so a failure while building MessageSource leaves the file empty.
            Stream      stream      = new FileStream( path , FileMode.Create );

            try
            {
                byte[]      bytes   = message.MessageSource;

                stream.Write( bytes , 0 , bytes.Length );

                stream.Flush();
            }
            catch( IOException ex )
            {
                // IOExceptions are rethrown as they are, while other failures are wrapped below;
                // the stream is closed in either case.
                throw ex;
            }
            catch( Exception ex )
            {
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
