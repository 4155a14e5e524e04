/*
 * Logs in with the POP3 APOP command. It appends the password to the greeting's timestamp, hashes
 * that through MD5Transform, and sends the user name with the digest as lowercase hex. It acts
 * only when the client's AuthType is Apop; with any other type it sends nothing and sets no
 * result. The server's response becomes the operation result.
 */
using System;

using Garvalia.Operations;

using Garvalia.Security;
using Garvalia.Security.EncryptTransform;
using Garvalia.Transform;

using Garvalia.Net.RFC;

namespace Garvalia.Net.Pop3.Pop3Operations
{
	/// <summary>
	/// Pop3ApopCommandOperation の概要の説明です。
	/// </summary>
	public class Pop3ApopCommandOperation : CustomOperationBase
	{
		#region Methods

		/// <summary>
		/// Expects the greeting timestamp including its angle brackets, then optionally the user and
		/// the password, which otherwise come from the client.
		/// </summary>
		public override void Operate( Garvalia.Operations.IOperatable opr )
		{
			object[] parameters = GetParameters();
			string timeStamp = null;

			if ( null == parameters )
			{
				throw new ArgumentNullException();
			}

			// Only the first parameter is required here; the two after it are read below, and only
			// when there are exactly three.
			if ( 1 <= parameters.Length	&& parameters[0] is string )
			{
				timeStamp = (string)parameters[0];
			}
			else
			{
				throw new ArgumentException( Garvalia.StringProvider.GetString( "5840120001" ) );
			}

			Pop3Client client = opr as Pop3Client;

			if ( null == client )
			{
				throw new NotSupportedException( Garvalia.StringProvider.GetString( "1040110020" ) );
			}

			if ( Pop3AuthType.Apop == client.AuthType )
			{
				if ( null != timeStamp )
				{
					ITransform transform = new MD5Transform();
				
					// User and password from the parameters replace the client's values only when
					// all three parameters are given; with two parameters, both come from the
					// client.
					string user = ( 3 == parameters.Length && parameters[1] is string ) ? (string)parameters[1] : client.User;
					string pass = ( 3 == parameters.Length && parameters[2] is string ) ? (string)parameters[2] : client.Pass;
					// The timestamp keeps its angle brackets and the password follows it directly,
					// so "<1.2@host>" and "secret" are hashed as "<1.2@host>secret".
					byte[] digest = transform.Encode( System.Text.Encoding.ASCII.GetBytes( timeStamp +	pass ) );

					System.Text.StringBuilder hashString = new System.Text.StringBuilder();
				
					// Each byte becomes two lowercase hex digits, so byte 0x0A gives "0a" and byte
					// 0xFF gives "ff".
					foreach ( byte hex in digest )
					{
						hashString.Append( string.Format( "{0:x2}", hex ) );
					}
				
					string md5password = hashString.ToString();

					IResponseMessage response = client.SendReceive( new Pop3Request( string.Format( "APOP {0} {1}\r\n", user, md5password ) ) );

					SetResult( response );
				}
				else
				{
					throw new Pop3Exception( Garvalia.StringProvider.GetString( "5840120002" ) );
				}
			}
		}

		#endregion
	}
}
