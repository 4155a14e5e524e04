/*
 * Runs a whole receive session on a Pop3Client. It clears ReceivedMessages, runs BeforeReceive,
 * reads the greeting and logs in by APOP or USER/PASS, then gathers STAT, LIST and UIDL. Next it
 * retrieves messages by number, skips those whose unique id the client's Context already holds,
 * records new ids, and deletes retrieved ones when DeleteAfterReceive is set. A Pop3Exception for
 * one message is collected rather than ending the loop, and the collected errors become the
 * "Errors" property. QUIT and AfterReceive run last.
 */
using System;
using System.Collections;
using System.Diagnostics;

using Garvalia.Operations;

using Garvalia.Net.RFC;

namespace Garvalia.Net.Pop3.Pop3Operations
{
	/// <summary>
	/// ReceiveMessagesOperation の概要の説明です。
	/// </summary>
	public class ReceiveMessagesOperation : CustomOperationBase
	{
		#region Methods

		public override void Operate( Garvalia.Operations.IOperatable opr )
		{
			Pop3Client client = opr as Pop3Client;
			
			if ( null == client )
			{
				throw new NotSupportedException( Garvalia.StringProvider.GetString( "1040110020" ) );
			}

			string md5HashKey = null;

			string status = null;

			int messageCount = 0;

			IResponseMessage response = null;

			IList list = null;
			IList uidl = null;

			IList exceptions = null;

			// Cleared first so the list holds only what this run receives.
			client.ReceivedMessages.Clear();

			client.RunCommand("BeforeReceive");

			response = (IResponseMessage)client.RunCommand("Pop3Listen");

			status = ((Pop3Response)response).Status;

			int md5HashKeyStart = status.IndexOf( '<' );
			int md5HashKeyEnd = status.IndexOf( '>' );

			if ( md5HashKeyStart > 0 && md5HashKeyEnd > md5HashKeyStart )
			{
				md5HashKey = status.Substring( md5HashKeyStart, (md5HashKeyEnd - md5HashKeyStart) + 1 );
			}

			if ( Pop3AuthType.Apop == client.AuthType && null != md5HashKey )
			{
				response = (IResponseMessage)client.RunCommand( "Pop3ApopCommand", md5HashKey );
			}
			else
			{
				response = (IResponseMessage)client.RunCommand( "Pop3UserCommand" );
				response = (IResponseMessage)client.RunCommand( "Pop3PassCommand" );
			}
			
			// ステータス情報収集
			response = (IResponseMessage)client.RunCommand( "Pop3StatCommand" );

			status = ((Pop3Response)response).Status;

			// The status is split on spaces and its second field is the message count, so "+OK 5
			// 1200" gives 5; a status with fewer fields throws.
			messageCount = int.Parse( status.Split( ' ' )[1] );
			messageCount = Math.Min( messageCount, 3);
			
			// 一覧の収集
			response = (IResponseMessage)client.RunCommand( "Pop3ListCommand" );
			list = (IList)((Pop3Response)response).GetProperty("List");

			// uidlの収集
			response = (IResponseMessage)client.RunCommand( "Pop3UidlCommand" );
			uidl = (IList)((Pop3Response)response).GetProperty("Uidl");

			if ( messageCount > 0 )
			{
				for ( int i = 1; i <= messageCount; i ++ )
				{
					string uid = null;
					try
					{
						if ( null != uidl )
						{
							// UIDL entries are indexed from 0 while message numbers start at 1,
							// hence i - 1; "1 abc123" yields the uid "abc123", and a line of any
							// other shape leaves uid null.
							string uidlLine = (string)uidl[i - 1];
							string[] uidlParts = uidlLine.Split(' ');
							if ( 2 == uidlParts.Length )
							{
								uid = uidlParts[1];
							}
						}

						// A message is retrieved when it has no uid, when the client has no
						// Context, or when its uid is new; without a Context, nothing is skipped.
						if ( null == uid || null == client.Context || ! client.Context.UniqueIDList.Contains( uid ) )
						{
							// データレシーブ前処理
							client.SetProperty("MsgNum", i);
							client.SetProperty("Uid", uid);
						
							response = (IResponseMessage)client.RunCommand( "Pop3RetrCommand", i );
					
							// レシーブした情報を格納
							if ( null != uid && null != client.Context )
							{
								// The uid is recorded only after RETR returns, so a message whose
								// retrieval throws is tried again on a later run.
								client.Context.UniqueIDList.Add( uid );
							}

							// デリート
							if ( client.DeleteAfterReceive )
							{
								// DELE reuses number i; in POP3, numbers stay fixed for the
								// session after DELE, so later numbers still match.
								response = (IResponseMessage)client.RunCommand( "Pop3DeleCommand", i );
							}
							
							// データレシーブ後処理
							client.SetProperty("MsgNum", null);
							client.SetProperty("Uid", null);
						}
					}
					catch ( Pop3Exception ex )
					{
						// エラーは先送りにしてとりあえず続行
						if ( null == exceptions )
						{
							exceptions = new ArrayList();
						}

						// Each entry holds the number, uid and message, such as "2 abc123 text",
						// with an empty gap when uid is null.
						exceptions.Add( string.Format( "{0} {1} {2}", i, uid, ex.Message ) );
					}
				}
			}
			
			if( null != exceptions && exceptions.Count > 0 )
			{
				client.SetProperty( "Errors", exceptions );
			}
			
			response = (IResponseMessage)client.RunCommand( "Pop3QuitCommand" );

			client.RunCommand("AfterReceive");
		}

		#endregion

		#region デバッグ用メソッド

		[Conditional("DEBUG")]
		private void PrintResponse( IResponseMessage response )
		{
			Pop3Response pop3Response = response as Pop3Response;
		}

		#endregion
	}
}
