using System;
using System.Text;
using Garvalia.Operations;
using Garvalia.Net.RFC;
using Garvalia.Net.RFC.MIME;
using Garvalia.Net.RFC.Entities;

namespace Garvalia.Net.Mail.MailOperations
{
	/// <summary>指定されたメールの返信メールを作成します</summary>
	public class GetReplyOperation : CustomOperationBase
	{
		/// <summary>Garvalia.Net.Mail.MailMessageの返信メールを生成する</summary>
		/// <param name='opr'>メッセージ</param>
		public override void Operate(IOperatable opr)
		{
			MailMessage replyMail = null;

			MailMessage sourceMail = opr as MailMessage;
			if (sourceMail == null)
			{
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

			//'作成
			MailContext ctx = MailContext.GetContext();
			replyMail = new MailMessage(sourceMail.Encoding);

			//'オリジナルメッセージはラッパであるから、中身はどうやってもかまわない

			//'ID
			string id = sourceMail.MessageId;

			//'Subject
			string subject = sourceMail.Subject;

			//'To
			replyMail.To = sourceMail.From;
			// Priority rises down the list: Reply-To overrides Return-Path, which overrides From.
			if (sourceMail.ReturnPath != null)
			{
				replyMail.To = sourceMail.ReturnPath;
			}
			if (sourceMail.ReplyTo != null)
			{
				replyMail.To = sourceMail.ReplyTo;
			}

			//'IDが存在するならリンク作成
			// The source's In-Reply-To starts the References when the source has none (RFC 5322 3.6.4).
			if (sourceMail.InReplyTo != null)
			{
				replyMail.References = sourceMail.InReplyTo;
			}
			if (sourceMail.References != null)
			{
				replyMail.References = sourceMail.References;
			}
			// The source id is the reply's In-Reply-To and is appended to the References copied from
			// the source, so the reply keeps the whole thread chain.
			if (id != null)
			{
				RFCMsgIdListHeaderField inReplyTo = (RFCMsgIdListHeaderField) replyMail.GetCustomHeaderField("in-reply-to");
				if (inReplyTo != null)
				{
					inReplyTo.MsgIdList.Add(new RFCMsgId(id));
				}
				else
				{
					replyMail.InReplyTo = id;
				}

				RFCMsgIdListHeaderField references = (RFCMsgIdListHeaderField) replyMail.GetCustomHeaderField("references");
				if (references != null)
				{
					references.MsgIdList.Add(new RFCMsgId(id));
				}
				else
				{
					replyMail.References = id;
				}
			}

			//'Subject
			if (subject != null)
			{
				// The prefix is added every time, so replying to "Re:x" gives "Re:Re:x".
				replyMail.Subject = ctx.ReplyPrefix + subject;
			}
			else
			{
				replyMail.Subject = ctx.ReplyPrefix;
			}

			//'From, ReplyTo
			replyMail.ReplyTo = (ctx.ReplyTo == null) ? ctx.SenderAddress : ctx.ReplyTo;
			// Throws MailException when the context has no sender address.
			replyMail.From = ctx.GetSenderAddress();

			//'Content
			if (ctx.QuoteOriginalMessage != false)
			{
				//'受信メール本文を引用して入力する
				MIMEMessage mm = (MIMEMessage) sourceMail.RunCommand("GetQuotedMessage");
				replyMail.MIMEMessages.Add(mm);
			}

			//'アウトプット
			SetResult(replyMail);
			return ;
		}
	}
}
