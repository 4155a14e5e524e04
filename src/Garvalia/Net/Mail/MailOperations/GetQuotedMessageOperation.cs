using System;
using System.Text;
using Garvalia.Operations;
using Garvalia.Net.RFC;
using Garvalia.Net.RFC.MIME;

namespace Garvalia.Net.Mail.MailOperations
{
	/// <summary>quote original message の実装（RFC2046に基づく）</summary>
	public class GetQuotedMessageOperation : CustomOperationBase
	{
		/// <summary>メールに引用された正本MIMEメッセージを取得する</summary>
		/// <param name='opr'>メッセージ</param>
		public override void Operate(IOperatable opr)
		{
			MailMessage mmsg = opr as MailMessage;
			if (mmsg == null)
			{
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

			MIMEContentMessage quote = new MIMEContentMessage(mmsg.Encoding);

			//'既存MIMEメッセージの中から 'text/plain' を探す
			MIMEMessage[] mms = (MIMEMessage[]) mmsg.RunCommand("GetMailMessages");
			// Only the first text/plain part is quoted; the method returns from inside the loop
			// once it is done.
			if ((mms != null) && (mms.Length > 0))
			{
				foreach (MIMEMessage msg in mms)
				{
					string type = msg.GetHeaderFieldBody("Content-Type");
					// Compares the whole header value, so a Content-Type that carries parameters
					// such as charset does not match.
					if (type != null && type.ToLower().Equals("text/plain"))
					{
						// '別インスタンスの MIMEContentMessage を入手して Quote化します。

						// The decoded text is quoted, whatever the part's transfer encoding.
						ByteBuffer body = new ByteBuffer(msg.Encoding.GetBytes(msg.Body ?? string.Empty));
						try
						{
							// The buffer starts with CR LF, so the quote opens with a blank line
							// before the marker text.
							ByteBuffer buff = new ByteBuffer(new byte[] { RFCAscii.CR, RFCAscii.LF });
							try
							{
								//'EntityのヘッダをMIMEContentMessageのHeaderに追加
								foreach (RFCHeaderField hdr in msg.Header)
								{
									// Clones are added so that the quote never shares header
									// objects with the source part.
									quote.AddHeaderField((RFCHeaderField) ((ICloneable)hdr).Clone());
								}

								//'オリジナルテキストの文頭を追加

								//'Header part
								buff.WriteLine(quote.Encoding.GetBytes(GetHeader()));
								buff.WriteLine(quote.Encoding.GetBytes(GetMailFrom(mmsg.From)));
								buff.WriteLine(quote.Encoding.GetBytes(GetMailTo(mmsg.To)));
								buff.WriteLine(quote.Encoding.GetBytes(GetMailDate(mmsg.Date)));
								buff.WriteLine(quote.Encoding.GetBytes(GetMailSubject(mmsg.Subject)));
								buff.WriteLine(); // ヘッダと本文の改行

								//'Body part
								byte[] buf;
								while ((buf = body.ReadLine()) != null)
								{
									/*引用文字をつける*/
									buff.Write(quote.Encoding.GetBytes(GetQuoteChar()));
									buff.WriteLine(buf);
								}

								//'オリジナルテキストの文末を追加
								buff.WriteLine(quote.Encoding.GetBytes(GetFooter()));
								// The body is read out before the finally block disposes the
								// buffer, and stored encoded as base64.
								quote.BinaryBody = buff.ReadAll();

								//'アウトプット
								SetResult(quote);
								return ;
							}
							finally
							{
								if (buff != null)
									buff.Dispose();
							}
						}
						finally
						{
							if (body != null)
								body.Dispose();
						}
					}
				}
			}

			//'見つからなかった場合は新規 'text/plain' を定義して終了
			quote.SetHeaderFieldBody("Content-Type", "text/plain", true);
			// With no text/plain part the result is an empty text/plain part, not null.
			SetResult(quote);
		}

		/// <summary>ヘッダーFromのテキストを取得する</summary>
		/// <remarks>デフォルト書式 "From: {0}"</remarks>
		/// <param name='from'>送信元</param>
		protected virtual string GetMailFrom(string from)
		{
			return String.Format("From: {0}", from);
		}

		/// <summary>ヘッダーToのテキストを取得する</summary>
		/// <remarks>デフォルト書式 "To: {0}"</remarks>
		/// <param name='to'>送信先アドレス</param>
		protected virtual string GetMailTo(string to)
		{
			return String.Format("To: {0}", to);
		}

		/// <summary>ヘッダーDateのテキストを取得する</summary>
		/// <remarks>デフォルト書式 "Date: {0}"</remarks>
		/// <param name='date'>日時</param>
		protected virtual string GetMailDate(string date)
		{
			return String.Format("Date: {0}", date);
		}

		/// <summary>ヘッダーSubjectのテキストを取得する</summary>
		/// <remarks>デフォルト書式 "Subject: {0}"</remarks>
		/// <param name='subject'>件名</param>
		protected virtual string GetMailSubject(string subject)
		{
			return String.Format("Subject: {0}", subject);
		}

		/// <summary>ブロック引用の最初に出現するテキスト</summary>
		/// <remarks>デフォルト値 "------ BEGIN ORIGINAL MESSAGE ------"</remarks>
		protected virtual string GetHeader()
		{
			return ("------ BEGIN ORIGINAL MESSAGE ------");
		}

		/// <summary>ブロック引用の終端に出現するテキスト</summary>
		/// <remarks>デフォルト値 "------ END ORIGINAL MESSAGE -----"</remarks>
		protected virtual string GetFooter()
		{
			return ("------ END ORIGINAL MESSAGE -----");
		}

		/// <summary>行頭に付加する引用文字</summary>
		/// <remarks>デフォルト値 ">"</remarks>
		protected virtual string GetQuoteChar()
		{
			return ">";
		}
	}
}
