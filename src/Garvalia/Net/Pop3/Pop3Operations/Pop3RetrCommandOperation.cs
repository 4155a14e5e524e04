/*
 * Downloads one message with RETR and passes it to the client's spam pickers in order. The first
 * picker that judges it spam handles it and the search stops there. A message that no picker flags
 * is added to client.ReceivedMessages. The response is stored as the result in both cases.
 */
using System;

using Garvalia.Operations;

using Garvalia.Net.RFC;
using Garvalia.Net.Mail;

namespace Garvalia.Net.Pop3.Pop3Operations
{
	/// <summary>
	/// Pop3RetrCommandOperation の概要の説明です。
	/// </summary>
	public class Pop3RetrCommandOperation : CustomOperationBase
	{
		#region Methods

		public override void Operate( Garvalia.Operations.IOperatable opr )
		{
			object[] parameters = GetParameters();
			int msgNum = 0;
			bool markedSpam = false;

			if ( null == parameters )
			{
				throw new ArgumentNullException();
			}

			// Exactly one parameter, an int message number, is accepted; any other shape throws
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

			if ( 0 == msgNum )
			{
				throw new Pop3Exception( Garvalia.StringProvider.GetString( "5840120004" ) );
			}
			else
			{
				IResponseMessage response = client.SendReceive( new Pop3Request( "RETR " + msgNum.ToString() + "\r\n" ) );

				MailMessage mail = ((Pop3Response)response).MailMessage;

				// SetMailMessage must come before IsSpam, since each picker judges the message it
				// was last given.
				foreach ( Garvalia.Net.Pop3.SpamPickers.ISpamPicker picker in client.SpamPickers )
				{
					picker.SetMailMessage( mail );
					
					if ( picker.IsSpam )
					{
						markedSpam = true;
						picker.Handle( client, mail );
						break;
					}
				}

				if ( false == markedSpam )
				{
					client.ReceivedMessages.Add( mail );
				}

				SetResult( response );
			}
		}

		#endregion
	}
}
