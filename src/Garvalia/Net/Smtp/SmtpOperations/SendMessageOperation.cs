/*
 * Sends mail messages over an SMTP session held by an SmtpClient, driving the session through the
 * client's named commands. Operate opens the session with the greeting, then either EHLO plus AUTH
 * or a plain HELO. It runs one transaction per message (MAIL FROM, one RCPT TO per recipient, then
 * DATA). It records SendResult and SendError on each message, notifies the client, and finally
 * sends QUIT. InitFromXml builds the message list from an XML command element.
 */
using System;
using System.Collections;
using System.Diagnostics;

using System.Xml;

using Garvalia.Operations;
using Garvalia.Net.Mail;
using Garvalia.Net.RFC;
using Garvalia.Net.RFC.MIME;
using Garvalia.Net.RFC.Entities;
using System.Text;

namespace Garvalia.Net.Smtp.SmtpOperations
{
	/// <summary>
	/// SendMessageOperation の概要の説明です。
	/// </summary>
	public class SendMessageOperation : CustomOperationBase
	{
		public override void Operate(IOperatable opr)
		{
			object[] parameters = GetParameters();
			IList targetMails = null;
			// A single MailMessage is wrapped in a one-element list so the loop below treats both
			// accepted forms alike.
			if (parameters.Length == 1 && parameters[0] is MailMessage)
			{
				targetMails = new ArrayList();
				targetMails.Add(parameters[0]);
			}
			else if (parameters.Length == 1 && parameters[0] is IList)
			{
				targetMails = (IList)parameters[0];
			}
			else
			{
				throw new ArgumentException(StringProvider.GetString("5740110009"));
			}

			SmtpClient client = opr as SmtpClient;
			if (client == null)
			{
				throw new NotSupportedException(
					StringProvider.GetString("1040110020"));
			}

			MailContext mailContext = MailContext.GetContext();

			IList fromAddresses = null;
			IList toAddresses = null;
			IList ccAddresses = null;
			IList bccAddresses = null;

			// Order matters: the greeting is read first, and on ESMTP the EHLO reply must be
			// stored before AUTH, which picks its mechanism from that stored reply.
			client.RunCommand("BeforeSend");

			client.RunCommand("SmtpListen");
			IResponseMessage msg;
			if (client.UseESMTP)
			{
				msg = (IResponseMessage)client.RunCommand("SmtpEhloCommand");
				msg = (IResponseMessage)client.RunCommand("SmtpAuthCommand");
			}
			else
			{
				msg = (IResponseMessage)client.RunCommand("SmtpHeloCommand");
			}

			int count = 0;

			// An SmtpException is caught per message, so a bad message is marked Failed and the
			// loop goes on; any other exception leaves the loop, skipping QUIT and AfterSend.
			foreach (MailMessage target in targetMails)
			{
				try
				{
					if (count == 3)
					{
						break;
					}
					count++;
					// A list already stored in _From is used as it is; only when it is null are
					// addresses read from the From header.
					fromAddresses = (IList)target.GetProperty("_From");
					if (fromAddresses == null)
					{
						fromAddresses = new ArrayList();
						MIMEMailBoxListHeaderField fromHeader
							= target.GetCustomHeaderField("From")
							as MIMEMailBoxListHeaderField;
						if (fromHeader != null)
						{
							foreach (RFCMailBox mailBox in fromHeader.MailBoxList)
							{
								fromAddresses.Add(mailBox.AddrSpec.ToAngleAddr());
							}
						}
						else
						{
							// Thrown inside the try, so a message with no sender is marked Failed
							// and the session is reset rather than aborted.
							throw new SmtpException(StringProvider.GetString("5740110001"));
						}
					}

					toAddresses = (IList)target.GetProperty("_To");
					if (toAddresses == null)
					{
						toAddresses = new ArrayList();
						MIMEAddressListHeaderField toHeader
							= target.GetCustomHeaderField("To")
							as MIMEAddressListHeaderField;
						if (toHeader != null)
						{
							// A group adds each of its mailboxes and a plain mailbox adds itself;
							// a To header with a two-member group and one mailbox yields three
							// recipients.
							foreach (RFCAddress rfcAddress in toHeader.AddressList)
							{
								if (rfcAddress.Group != null)
								{
									foreach (RFCMailBox mailBox in rfcAddress.Group)
									{
										toAddresses.Add(mailBox.AddrSpec.ToAngleAddr());
									}
								}
								if (rfcAddress.MailBox != null)
								{
									toAddresses.Add(rfcAddress.MailBox.AddrSpec.ToAngleAddr());
								}
							}
						}
						else
						{
							throw new SmtpException(StringProvider.GetString("5740110002"));
						}
					}

					// Unlike To, Cc and Bcc are optional; when there is no header the list stays
					// empty and no RCPT is sent for it.
					ccAddresses = (IList)target.GetProperty("_Cc");
					if (ccAddresses == null)
					{
						ccAddresses = new ArrayList();
						MIMEAddressListHeaderField ccHeader
							= target.GetCustomHeaderField("Cc")
							as MIMEAddressListHeaderField;
						if (ccHeader != null)
						{
							foreach (RFCAddress rfcAddress in ccHeader.AddressList)
							{
								if (rfcAddress.Group != null)
								{
									foreach (RFCMailBox mailBox in rfcAddress.Group)
									{
										ccAddresses.Add(mailBox.AddrSpec.ToAngleAddr());
									}
								}
								if (rfcAddress.MailBox != null)
								{
									ccAddresses.Add(rfcAddress.MailBox.AddrSpec.ToAngleAddr());
								}
							}
						}
					}

					bccAddresses = (IList)target.GetProperty("_Bcc");
					if (bccAddresses == null)
					{
						bccAddresses = new ArrayList();
						MIMEAddressListHeaderField bccHeader
							= target.GetCustomHeaderField("Bcc")
							as MIMEAddressListHeaderField;
						if (bccHeader != null)
						{
							foreach (RFCAddress rfcAddress in bccHeader.AddressList)
							{
								if (rfcAddress.Group != null)
								{
									foreach (RFCMailBox mailBox in rfcAddress.Group)
									{
										bccAddresses.Add(mailBox.AddrSpec.ToAngleAddr());
									}
								}
								if (rfcAddress.MailBox != null)
								{
									bccAddresses.Add(rfcAddress.MailBox.AddrSpec.ToAngleAddr());
								}
							}
						}
					}

					// Added before DATA because MessageSource is read only at that step, so the
					// signature is part of the sent bytes.
					if (mailContext.AddSignature
						&& mailContext.SignatureText != null
						&& mailContext.AddSignatureOnSending)
					{
						target.RunCommand("AddSignature", mailContext.SignatureText);
					}

					//FROM
					foreach (string from in fromAddresses)
					{
						msg = (IResponseMessage)client.RunCommand("SmtpMailFromCommand", from);
						PrintResponse(msg);
						break;
					}

					//RCPT TO
					foreach (string address in toAddresses)
					{
						msg = (IResponseMessage)client.RunCommand("SmtpRcptToCommand", address);
						PrintResponse(msg);
					}

					//RCPT CC
					foreach (string address in ccAddresses)
					{
						msg = (IResponseMessage)client.RunCommand("SmtpRcptCcCommand", address);
						PrintResponse(msg);
					}

					//RCPT BCC
					foreach (string address in bccAddresses)
					{
						msg = (IResponseMessage)client.RunCommand("SmtpRcptBccCommand", address);
						PrintResponse(msg);
					}
					msg = (IResponseMessage)client.RunCommand("SmtpDataCommand", target.MessageSource);
					PrintResponse(msg);

					target.SetProperty("SendResult", SendResult.Complete);
					target.SetProperty("SendError", null);
				}
				catch (SmtpException se)
				{
					target.SetProperty("SendResult", SendResult.Failed);
					target.SetProperty("SendError", se.Message);
					// RSET drops the half-built transaction so the next message starts clean.
					msg = (IResponseMessage)client.RunCommand("SmtpRsetCommand");
					PrintResponse(msg);
				}
				finally
				{
					// Runs on success, on SmtpException and when any other exception escapes, so
					// every message the loop reaches is reported.
					client.OnMailMessageSent(target);
				}
			}
			msg = (IResponseMessage)client.RunCommand("SmtpQuitCommand");
			PrintResponse(msg);

			client.RunCommand("AfterSend");
		}

		/// <summary>
		/// Calls vanish from builds without the DEBUG symbol, so nothing the send needs may live
		/// here.
		/// </summary>
		[Conditional("DEBUG")]
		private void PrintResponse(IResponseMessage response)
		{
			SmtpResponse smtpResponse = response as SmtpResponse;
		}

		protected override bool ValidateXml(System.Xml.XmlNode node)
		{
			try
			{
				// A missing name attribute throws, and the catch turns that into false.
				if (((XmlNode)node.Attributes["name"]).Value.Equals("SendMessage"))
				{
					return true;
				}
				return false;

			}
			catch
			{
				return false;
			}
		}

		protected override void InitFromXml(XmlNode node)
		{
			if (node.NodeType == XmlNodeType.Element
				&& node.Name.Equals("command"))
			{
				IList targetMails = new ArrayList();
				// Each child of command is one message, whatever its element name; inside it, to,
				// cc, bcc, from, subject and body are taken from their first child's value, and
				// other names are ignored.
				foreach (XmlNode childNode in node.ChildNodes)
				{
					MailMessage message = new MailMessage(Encoding.GetEncoding("iso-2022-jp"));
					foreach (XmlNode messageNode in childNode.ChildNodes)
					{
						if (messageNode.Name.Equals("to"))
						{
							message.RunCommand("AddTo", "", messageNode.FirstChild.Value);
						}
						else if (messageNode.Name.Equals("cc"))
						{
							message.RunCommand("AddCc", "", messageNode.FirstChild.Value);
						}
						else if (messageNode.Name.Equals("bcc"))
						{
							message.RunCommand("AddBcc", "", messageNode.FirstChild.Value);
						}
						else if (messageNode.Name.Equals("from"))
						{
							message.From = messageNode.FirstChild.Value;
						}
						else if (messageNode.Name.Equals("subject"))
						{
							message.Subject = messageNode.FirstChild.Value;
						}
						else if (messageNode.Name.Equals("body"))
						{
							message.Body = messageNode.FirstChild.Value;
						}
					}
					targetMails.Add(message);
				}
				Parameters = new object[] { targetMails };
			}
		}
	}
}
