/*
 * Logs in to the POP3 server and quits without reading mail, and closes the client even when a
 * step throws. It connects when needed and reads the greeting. It uses APOP when the client is set
 * to it and the greeting carries a bracketed timestamp, else USER then PASS. User and password
 * come from the first two string parameters or, for each missing one, from the client.
 */
using System;
using System.Diagnostics;

using Garvalia.Operations;

using Garvalia.Net.RFC;

namespace Garvalia.Net.Pop3.Pop3Operations
{
	/// <summary>
	/// PopBeforeSmtpOperation の概要の説明です。
	/// </summary>
	public class PopBeforeSmtpOperation : CustomOperationBase
	{
		#region Methods

		// 引数 0 added Authentcation User,
		// 引数 1 added Authentcation Password,
		public override void Operate( Garvalia.Operations.IOperatable opr )
		{
			Pop3Client client = opr as Pop3Client;
			
			if ( null == client )
			{
				throw new NotSupportedException( Garvalia.StringProvider.GetString( "1040110020" ) );
			}

			string md5HashKey = null;

			string user = null;
			string password = null;

			IResponseMessage response = null;

			string status = null;
			
			object[] parameters = GetParameters();

			if ( parameters.Length >= 1 && parameters[0] is string )
			{
				user = (string)parameters[0];
			}

			if ( parameters.Length >= 2 && parameters[1] is string )
			{
				password = (string)parameters[1];
			}

			if ( null == user )
			{
				user = client.User;
			}

			if ( null == password )
			{
				password = client.Pass;
			}

			// A missing or disconnected socket triggers Connect, so the greeting read next comes
			// from a fresh session.
			if ( null == client.Socket || ! client.Socket.Connected )
			{
				client.Connect();
			}

			try
			{
				response = (IResponseMessage)client.RunCommand("Pop3Listen");

				status = ((Pop3Response)response).Status;

				// For the status "+OK <abc@h>", '<' is at 4 and '>' at 10, so Substring(4, 7)
				// gives "<abc@h>" with both brackets; a '<' at index 0 or no '>' after it leaves
				// the key null.
				int md5HashKeyStart = status.IndexOf( '<' );
				int md5HashKeyEnd = status.IndexOf( '>' );

				if ( md5HashKeyStart > 0 && md5HashKeyEnd > md5HashKeyStart )
				{
					md5HashKey = status.Substring( md5HashKeyStart, (md5HashKeyEnd - md5HashKeyStart) + 1 );
				}

				if ( Pop3AuthType.Apop == client.AuthType && null != md5HashKey )
				{
					// All three values are passed so that the APOP step uses these credentials
					// rather than the client's own.
					response = (IResponseMessage)client.RunCommand( "Pop3ApopCommand", md5HashKey, user, password );
				}
				else
				{
					response = (IResponseMessage)client.RunCommand( "Pop3UserCommand", user );
					response = (IResponseMessage)client.RunCommand( "Pop3PassCommand", password );
				}
				
				response = (IResponseMessage)client.RunCommand( "Pop3QuitCommand" );
			}
			finally
			{
				// Closed after QUIT, whichever login path was taken, and also when a step throws.
				client.Close();
			}
		}

		#endregion

		[Conditional("DEBUG")]
		private void PrintResponse( IResponseMessage response )
		{
			Pop3Response pop3Response = response as Pop3Response;
		}
	}
}
