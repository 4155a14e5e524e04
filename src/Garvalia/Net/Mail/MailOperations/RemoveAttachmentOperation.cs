/*
 * Removes one given part from a message whose first part is multipart/mixed, then flattens the
 * tree when the container has become trivial. The single parameter must be the part object itself,
 * because matching uses the collection's Contains and Remove.
 */
using System;
using Garvalia.Operations;
using Garvalia.Net.RFC.MIME;

namespace Garvalia.Net.Mail.MailOperations
{
	/// <summary>指定した添付メールを削除する</summary>
	public class RemoveAttachmentOperation : CustomOperationBase
	{
		/// <summary>指定した添付メールを削除する</summary>
		/// <param name='opr'>メッセージ</param>
		/// <param name='param1'>添付部MIME</param>
		public override void Operate(IOperatable opr)
		{
			MIMEContentMessage target = null;

			object[] prms = GetParameters();
			// Exactly one parameter of type MIMEContentMessage is accepted. Anything else,
			// including extra parameters, throws ArgumentException before the message is
			// inspected.
			if ((prms.Length == 1) && (prms[0] is MIMEContentMessage))
			{
				target = (MIMEContentMessage) prms[0];
			}
			else
			{
				throw new ArgumentException();
			}

			/*操作可能か検証*/
			MIMEMessage mmsg = opr as MailMessage;
			if (mmsg == null)
			{
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

			// Only the first part is checked. A message without a multipart/mixed first part, or
			// one that does not hold the target, is left unchanged without error.
			if ((mmsg.MIMEMessages.Count > 0))
			{
				MIMEMessage m1st = mmsg.MIMEMessages[0];
				string ct = m1st.GetHeaderFieldBody("Content-Type").ToLower();
				if (ct.Equals("multipart/mixed"))
				{
					/*添付部削除*/
					if (m1st.MIMEMessages.Contains(target))
					{
						m1st.MIMEMessages.Remove(target);

						/*整理*/
						if ((m1st.MIMEMessages.Count == 1))
						{
							MIMEMessage m2nd = m1st.MIMEMessages[0];
							string ct2 = m2nd.GetHeaderFieldBody("Content-Type").ToLower();
							if ((ct2.StartsWith("text/")) || (ct2.Equals("multipart/alternative")))
							{
								mmsg.MIMEMessages.Clear();
								mmsg.MIMEMessages.Add(m2nd);
							}
						}
						else if ((m1st.MIMEMessages.Count == 0))
						{
							// Removing the last part leaves the message with no parts at all.
							mmsg.MIMEMessages.Clear();
						}
					}
				}
			}
		}
	}
}
