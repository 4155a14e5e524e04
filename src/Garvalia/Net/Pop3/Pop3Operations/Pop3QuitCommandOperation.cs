/*
 * Sends QUIT on the Pop3Client, which in POP3 ends the session and lets the server remove messages
 * marked with DELE, and stores the server's response as the result.
 */
using System;

using Garvalia.Operations;

using Garvalia.Net.RFC;

namespace Garvalia.Net.Pop3.Pop3Operations
{
	/// <summary>
	/// Pop3QuitCommandOperation の概要の説明です。
	/// </summary>
	public class Pop3QuitCommandOperation : CustomOperationBase
	{
		#region Methods

		public override void Operate( Garvalia.Operations.IOperatable opr )
		{
			Pop3Client client = opr as Pop3Client;
			
			if ( null == client )
			{
				throw new NotSupportedException( Garvalia.StringProvider.GetString( "1040110020" ) );
			}

			IResponseMessage response = client.SendReceive( new Pop3Request( "QUIT\r\n" ) );
			
			SetResult( response );
		}

		#endregion
	}
}
