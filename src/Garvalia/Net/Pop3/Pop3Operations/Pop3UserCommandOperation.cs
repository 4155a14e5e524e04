/*
 * Sends the POP3 USER command with the name from a single string parameter or, failing that, from
 * the client's User, and stores the response as the result.
 */
using System;

using Garvalia.Operations;

using Garvalia.Net.RFC;

namespace Garvalia.Net.Pop3.Pop3Operations
{
	/// <summary>
	/// Pop3UserCommandOperation の概要の説明です。
	/// </summary>
	public class Pop3UserCommandOperation : CustomOperationBase
	{
		#region Methods

		public override void Operate( Garvalia.Operations.IOperatable opr )
		{
			string user = null;
			object[] parameters = GetParameters();

			// Any other parameter shape, including none, is ignored rather than rejected, so the
			// client's user name is used instead.
			if ( null != parameters && 1 == parameters.Length	&& parameters[0] is string )
			{
				user = (string)parameters[0];
			}

			Pop3Client client = opr as Pop3Client;

			if ( null == client )
			{
				throw new NotSupportedException( Garvalia.StringProvider.GetString( "1040110020" ) );
			}

			if ( null == user)
			{
				user = client.User;
			}

			// An empty user name from either source throws Pop3Exception before anything is sent.
			if ( null == user || 0 == user.Length )
			{
				throw new Pop3Exception( Garvalia.StringProvider.GetString( "5840120005" ) );
			}

			IResponseMessage response = client.SendReceive( new Pop3Request( "USER " + user + "\r\n" ) );

			SetResult( response );
		}
		#endregion
	}
}
