/*
 * Sends a request built from an empty string, so no command, and stores the response the client
 * reads as the result, which lets a caller read the server greeting before logging in.
 */
using System;

using Garvalia.Operations;

using Garvalia.Net.RFC;

namespace Garvalia.Net.Pop3.Pop3Operations
{
	/// <summary>
	/// Pop3ListenOperation の概要の説明です。
	/// </summary>
	public class Pop3ListenOperation : CustomOperationBase
	{
		#region Methods

		public override void Operate( Garvalia.Operations.IOperatable opr )
		{
			Pop3Client client = opr as Pop3Client;

			if ( null == client )
			{
				throw new NotSupportedException( Garvalia.StringProvider.GetString( "1040110020" ) );
			}

			IResponseMessage response = client.SendReceive( new Pop3Request( "" ) );
			
			SetResult( response );
		}

		#endregion
	}
}
