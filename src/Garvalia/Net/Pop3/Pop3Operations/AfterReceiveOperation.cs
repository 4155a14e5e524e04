/*
 * Requires its target to be a Pop3Client and throws NotSupportedException for any other
 * operatable; otherwise it sends no command and sets no result.
 */
using System;

using Garvalia.Operations;

namespace Garvalia.Net.Pop3.Pop3Operations
{
	/// <summary>
	/// AfterReceiveOperation の概要の説明です。
	/// </summary>
	public class AfterReceiveOperation : CustomOperationBase
	{
		#region Methods

		public override void Operate( IOperatable opr )
		{
			Pop3Client client = opr as Pop3Client;
			
			if ( null == client )
			{
				throw new NotSupportedException( Garvalia.StringProvider.GetString( "1040110020" ) );
			}
		}

		#endregion
	}
}
