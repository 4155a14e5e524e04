/*
 * Fetches a message's headers plus a given number of body lines with TOP. It adds the MailMessage
 * taken from the response to client.ReceivedMessages without any spam check, and stores the
 * response as the result.
 */
using System;

using Garvalia.Operations;

using Garvalia.Net.RFC;

namespace Garvalia.Net.Pop3.Pop3Operations
{
	/// <summary>
	/// Pop3TopCommandOperation の概要の説明です。
	/// </summary>
	public class Pop3TopCommandOperation : CustomOperationBase
	{
		#region Methods

		public override void Operate( Garvalia.Operations.IOperatable opr )
		{
			object[] parameters = GetParameters();
			int msgNum = 0;
			int bodyLines = 0;

			if ( null == parameters )
			{
				throw new ArgumentNullException();
			}

			// This test alone would allow a longer array, but the length check below then rejects
			// anything but two parameters.
			if ( 1 <= parameters.Length && (parameters[0] is int))
			{
				msgNum = (int)parameters[0];
			}
			else
			{
				throw new ArgumentException( Garvalia.StringProvider.GetString( "5840120003" ), "parameters" );
			}

			// The second int is the body line count, so parameters 3 and 10 send "TOP 3 10"; a
			// missing or non-int count throws ArgumentException.
			if ( 2 == parameters.Length && (parameters[1] is int))
			{
				bodyLines = (int)parameters[1];
			}
			else
			{
				throw new ArgumentException( Garvalia.StringProvider.GetString( "5840120007" ), "parameter" );
			}

			Pop3Client client = opr as Pop3Client;

			if ( null == client )
			{
				throw new NotSupportedException( Garvalia.StringProvider.GetString( "1040110020" ) );
			}

			if ( 0 == msgNum )
			{
				throw new Pop3Exception( Garvalia.StringProvider.GetString( "5840120004" ) );
			}
			else
			{
				IResponseMessage response = client.SendReceive( new Pop3Request( string.Format( "TOP {0} {1}\r\n", msgNum, bodyLines ) ) );

				client.ReceivedMessages.Add( ((Pop3Response)response).MailMessage );

				SetResult( response );
			}
		}
		#endregion
	}
}
