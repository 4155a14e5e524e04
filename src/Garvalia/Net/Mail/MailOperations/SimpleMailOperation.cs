/*
 * Fills in From, To, Subject and Body from four parameters, given in that order. A null first
 * parameter takes the sender from the shared MailContext.
 */
using System;
using Garvalia.Operations;

namespace Garvalia.Net.Mail.MailOperations
{
	/// <summary>送信アドレス、件名、本文をセットする</summary>
	public class SimpleMailOperation : CustomOperationBase
	{
		/// <summary>送信アドレス、件名、本文をセットする</summary>
		/// <param name='opr'>メッセージ</param>
		/// <param name='param1'>送信アドレス</param>
		/// <param name='param2'>送信先アドレス</param>
		/// <param name='param3'>件名</param>
		/// <param name='param4'>本文</param>
		public override void Operate(IOperatable opr)
		{
			String recv = null, sendr = null, subj = null, text = null;

			object[] prms = GetParameters();

			if (prms == null)
			{
				throw new ArgumentNullException();
			}

			// The parameters are checked before the target object. Wrong parameters therefore
			// throw ArgumentException even when the target is not a MailMessage.
			if ((prms.Length == 4))
			{
				if ((prms[0] == null))
				{
					//'MailContext 内にあるアドレスを使用します
					sendr = MailContext.GetContext().GetSenderAddress();
				}
				else if ((prms[0] is string))
				{
					sendr = (string) prms[0];
				}
				else
				{
					throw new ArgumentException();
				}


				// A null value fails the "is string" test, so the recipient, subject and body
				// cannot be null, although empty strings are accepted.
				if ((prms[1] is string))
				{
					recv = (string) prms[1];
				}
				else
				{
					throw new ArgumentException();
				}

				if ((prms[2] is string))
				{
					subj = (string) prms[2];
				}
				else
				{
					throw new ArgumentException();
				}

				if ((prms[3] is string))
				{
					text = (string) prms[3];
				}
				else
				{
					throw new ArgumentException();
				}
			}
			else
			{
				throw new ArgumentException();
			}

			MailMessage mmsg = opr as MailMessage;
			if (mmsg == null)
			{
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

			// The fields are assigned only after every check has passed, so a rejected call leaves
			// the message untouched.
			mmsg.From = sendr;
			mmsg.To = recv;
			mmsg.Subject = subj;
			mmsg.Body = text;
		}
	}
}
