/*
 * Marks one message for deletion by sending DELE with its number. It first checks for a single int
 * parameter and a Pop3Client target, then stores the server's response as the result.
 */
using System;

using Garvalia.Operations;

using Garvalia.Net.RFC;

namespace Garvalia.Net.Pop3.Pop3Operations
{
	/// <summary>
	/// Pop3DeleCommandOperation の概要の説明です。
	/// </summary>
	public class Pop3DeleCommandOperation : CustomOperationBase
	{
		#region Methods

		public override void Operate( Garvalia.Operations.IOperatable opr )
		{
			object[] parameters = GetParameters();
			int msgNum = 0;

			if ( null == parameters )
			{
				throw new ArgumentNullException();
			}

			// Exactly one parameter, an int, is accepted; any other count or type throws
			// ArgumentException.
			if ( 1 == parameters.Length	&& (parameters[0] is int))
			{
				msgNum = (int)parameters[0];
			}
			else
			{
				throw new ArgumentException( Garvalia.StringProvider.GetString( "5840120003" ), "parameters" );
			}

			Pop3Client client = opr as Pop3Client;

			if ( null == client )
			{
				throw new NotSupportedException( Garvalia.StringProvider.GetString( "1040110020" ) );
			}

			// Numbers below 1, such as 0 or -3, throw Pop3Exception before anything is sent; 5
			// sends "DELE 5".
			if ( msgNum > 0 )
			{
				Pop3Response response = (Pop3Response)client.SendReceive( new Pop3Request( "DELE " + msgNum.ToString() + "\r\n" ) );

				SetResult( response );
			}
			else
			{
				throw new Pop3Exception( Garvalia.StringProvider.GetString( "5840120004" ) );
			}
		}

		#endregion
	}
}
