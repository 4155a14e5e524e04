/*
 * Sends STAT, or STAT with a message number when the only parameter is an int, and stores the
 * server's response as the result.
 */
using System;

using Garvalia.Operations;

using Garvalia.Net.RFC;

namespace Garvalia.Net.Pop3.Pop3Operations
{
	/// <summary>
	/// Pop3StatCommandOperation の概要の説明です。
	/// </summary>
	public class Pop3StatCommandOperation : CustomOperationBase
	{
		#region Methods

		public override void Operate( Garvalia.Operations.IOperatable opr )
		{
			object[] parameters = GetParameters();
			string optionalParam = string.Empty;

			// Any other parameter shape sends plain STAT with no number.
			if ( 1 == parameters.Length && parameters[0] is int )
			{
				int msgNum = (int)parameters[0];

				// Numbers below 1 throw Pop3Exception; 4 gives the request "STAT 4".
				if ( 1 > msgNum )
				{
					throw new Pop3Exception( Garvalia.StringProvider.GetString( "5840120004" ) );
				}
				
				optionalParam = string.Format( " {0}", (int)parameters[0] );
			}
						
			Pop3Client client = opr as Pop3Client;

			if ( null == client )
			{
				throw new NotSupportedException( Garvalia.StringProvider.GetString( "1040110020" ) );
			}

			IResponseMessage response = client.SendReceive( new Pop3Request( "STAT" + optionalParam + "\r\n" ) );
			
			SetResult( response );
		}

		#endregion
	}
}
