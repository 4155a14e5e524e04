/*
 * Sends the POP3 PASS command with the password from a single string parameter or, failing that,
 * from the client's Pass, and stores the response as the result.
 */
using System;

using Garvalia.Operations;

using Garvalia.Net.RFC;

namespace Garvalia.Net.Pop3.Pop3Operations
{
	/// <summary>
	/// Pop3PassCommandOperation の概要の説明です。
	/// </summary>
	public class Pop3PassCommandOperation : CustomOperationBase
	{
		#region Methods

		public override void Operate( Garvalia.Operations.IOperatable opr )
		{
			string password = null;
			object[] parameters = GetParameters();

			// Any other parameter shape, including none, is ignored rather than rejected, so the
			// client's password is used instead.
			if ( null != parameters && 1 == parameters.Length	&& parameters[0] is string )
			{
				password = (string)parameters[0];
			}

			Pop3Client client = opr as Pop3Client;

			if ( null == client )
			{
				throw new NotSupportedException( Garvalia.StringProvider.GetString( "1040110020" ) );
			}

			if ( null == password)
			{
				password = client.Pass;
			}

			// An empty password from either source throws Pop3Exception before anything is sent.
			if ( null == password || 0 == password.Length )
			{
				throw new Pop3Exception( Garvalia.StringProvider.GetString( "5840120006" ) );
			}

			IResponseMessage response = client.SendReceive( new Pop3Request( "PASS " + password + "\r\n" ) );

			SetResult( response );
		}

		#endregion
	}
}
