/*
 * Sends LIST with no message number, which in POP3 asks for a size line per message, and stores
 * the response as the result; a target that isn't a Pop3Client throws NotSupportedException.
 */
using System;

using Garvalia.Operations;

using Garvalia.Net.RFC;

namespace Garvalia.Net.Pop3.Pop3Operations
{
	/// <summary>
	/// Pop3ListCommandOperation の概要の説明です。
	/// </summary>
	public class Pop3ListCommandOperation : CustomOperationBase
	{
		#region Methods

		public override void Operate( Garvalia.Operations.IOperatable opr )
		{
			Pop3Client client = opr as Pop3Client;
			
			if ( null == client )
			{
				throw new NotSupportedException( Garvalia.StringProvider.GetString( "1040110020" ) );
			}

			IResponseMessage response = client.SendReceive( new Pop3Request( "LIST\r\n" ) );

			SetResult( response );
		}

		#endregion
	}
}
