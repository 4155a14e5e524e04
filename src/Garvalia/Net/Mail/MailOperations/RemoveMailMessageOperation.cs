/*
 * Removes a body part from a message, following the part layout under the first top-level part. If
 * that is multipart/mixed holding a multipart/alternative, the target is taken from the
 * alternative. If it is multipart/mixed without one, the target is taken from the mixed part
 * itself. If it is multipart/alternative, the target is taken from there. Any other single part is
 * cleared. Whenever an alternative container is left with one child, that child takes the
 * container's place.
 */
using System;
using Garvalia.Operations;
using Garvalia.Net.RFC.MIME;
using Garvalia.Net.RFC.Entities;

namespace Garvalia.Net.Mail.MailOperations
{
	/// <summary>指定した本文メールを削除する</summary>
	public class RemoveMailMessageOperation : CustomOperationBase
	{
		/// <summary>指定した本文メールを削除する</summary>
		/// <param name='opr'>メッセージ</param>
		/// <param name='param1'>本文部MIME</param>
		public override void Operate(IOperatable opr)
		{
			MIMEContentMessage target = null;

			object[] prms = GetParameters();

			if (prms == null)
			{
				throw new ArgumentNullException();
			}

			// The parameter must be the part object itself, not a copy, because matching uses
			// Contains and Remove.
			if ((prms.Length == 1) && (prms[0] is MIMEContentMessage))
			{
				target = (MIMEContentMessage) prms[0];
			}
			else
			{
				throw new ArgumentException();
			}

			/*操作可能か検証*/
			MailMessage mmsg = opr as MailMessage;
			if (mmsg == null)
			{
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

			if ((mmsg.MIMEMessages.Count > 0))
			{
				MIMEMessage m1st = mmsg.MIMEMessages[0];
				string ct = m1st.GetHeaderFieldBody("Content-Type").ToLower();

				if (ct.Equals("multipart/mixed"))
				{
					if ((m1st.MIMEMessages.Count > 0))
					{
						MIMEMessage m2nd = m1st.MIMEMessages[0];
						string ct2 = m2nd.GetHeaderFieldBody("Content-Type").ToLower();
						// Only the first child of the mixed part is checked for an alternative
						// body. A target not found inside it is ignored silently.
						if (ct2.Equals("multipart/alternative"))
				{
					/*本文削除*/
					if (m2nd.MIMEMessages.Contains(target))
					{
						m2nd.MIMEMessages.Remove(target);

						/*整理*/
						if ((m2nd.MIMEMessages.Count == 1))
						{
							// The last child takes the alternative's slot at index 0 of the mixed
							// part, so the body stays ahead of the attachments.
							MIMEMessage m3rd = m2nd.MIMEMessages[0];
							m1st.MIMEMessages.Remove(m2nd);
							m1st.MIMEMessages.Insert(0, m3rd);
						}
					}
						}
						else
						{
							/*本文削除*/
							if (m1st.MIMEMessages.Contains(target) || ((m1st.MIMEMessages.Count == 1)))
							{
								// Only the target goes; the attachments beside it stay.
								if (m1st.MIMEMessages.Count == 1) mmsg.MIMEMessages.Clear();
								else m1st.MIMEMessages.Remove(target);
							}
							else
							{
								// Unlike the other branches, a missing target is an error here. A
								// mixed part with exactly one child, however, is cleared whatever
								// the target.
								throw new MailException(StringProvider.GetString("7040110004"));
							}
						}
					}
				}
				else if (ct.Equals("multipart/alternative"))
				{
					/*本文削除*/
					if (m1st.MIMEMessages.Contains(target))
					{
						m1st.MIMEMessages.Remove(target);

						/*整理*/
						if ((m1st.MIMEMessages.Count == 1))
						{
							// As with the nested case, the remaining child becomes the message's
							// first part in place of the alternative container.
							MIMEMessage m2nd = m1st.MIMEMessages[0];
							mmsg.MIMEMessages.Remove(m1st);
							mmsg.MIMEMessages.Insert(0, m2nd);
						}
					}
				}
				else
				{
					// For any other content type, the target is not compared: a message with one
					// part loses it, and one with several parts is left as is.
					if ((mmsg.MIMEMessages.Count == 1))
					{
						mmsg.MIMEMessages.Clear();
					}
				}
			}
		}
	}
}
