/*
 * Pop3Client is a POP3 client built on RFCClient. Its receive work runs through named operations:
 * SendReceive() and ReceiveAllMessages pass "ReceiveMessages" to RunCommand, and the class
 * attribute lists the operation types that belong to this client. When a reply arrives,
 * ReceiveResponse looks at the command of the current request and picks how to tell that the reply
 * is complete. A single-line reply ends at CRLF. A multi-line reply ends at CRLF "." CRLF. When
 * the client sees a single-line LIST or UIDL reply, it sets a "Scan" flag on the request, and
 * Pop3Response reads that flag later when it parses the reply. Each message added to
 * ReceivedMessages raises MailMessageReceived. Serialization keeps the context, the auth type, the
 * delete flag and the spam pickers, but not User or Pass.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Text;

using Garvalia;
using Garvalia.Operations;
using Garvalia.Net;
using Garvalia.Net.Mail;
using Garvalia.Net.RFC;
using Garvalia.Net.Pop3.SpamPickers;

namespace Garvalia.Net.Pop3
{
	/// <summary>
	/// <see cref="Pop3Client"/> represents a POP3 client.
	/// For check POP3 server with this client. Connect, login and fetch and delete all messages.
	/// Implemented by Operation.
	/// 
	/// 	General Process:
	/// 	1. TCP Connect
	/// 	2. Login to POP3 server
	/// 	3. Fetch and Delete all messages in POP3 server
	/// <seealso cref="Pop3Operation"/>
	/// </summary>
	[Pop3Operations.Pop3Operation("Garvalia.Net.Pop3.Pop3Operations.BeforeReceiveOperation," +
		"Garvalia.Net.Pop3.Pop3Operations.Pop3ListenOperation," +
		"Garvalia.Net.Pop3.Pop3Operations.Pop3ApopCommandOperation," +
		"Garvalia.Net.Pop3.Pop3Operations.Pop3UserCommandOperation," +
		"Garvalia.Net.Pop3.Pop3Operations.Pop3PassCommandOperation," +
		"Garvalia.Net.Pop3.Pop3Operations.Pop3StatCommandOperation," +
		"Garvalia.Net.Pop3.Pop3Operations.Pop3ListCommandOperation," +
		"Garvalia.Net.Pop3.Pop3Operations.Pop3UidlCommandOperation," +
		"Garvalia.Net.Pop3.Pop3Operations.Pop3RetrCommandOperation," +	
		"Garvalia.Net.Pop3.Pop3Operations.Pop3DeleCommandOperation," +
		"Garvalia.Net.Pop3.Pop3Operations.Pop3NoopCommandOperation," +
		"Garvalia.Net.Pop3.Pop3Operations.Pop3QuitCommandOperation," +
		"Garvalia.Net.Pop3.Pop3Operations.AfterReceiveOperation,"+
		"Garvalia.Net.Pop3.Pop3Operations.ReceiveMessagesOperation,"+
		"Garvalia.Net.Pop3.Pop3Operations.Pop3TopCommandOperation," + 
		"Garvalia.Net.Pop3.Pop3Operations.PopBeforeSmtpOperation")]
	[Operations.AsCustomOperation()]
	[Serializable()]
	public class Pop3Client : RFCClient, ISerializable
	{
		#region Fields
		/// <summary>
		/// Defaults to false. ReceiveAllMessages(bool) overrides it only for the length of one run.
		/// </summary>
		private bool _DeleteAfterReceive = false;
		private Pop3AuthType _AuthType = Pop3AuthType.Normal;
		private string _User = null;
		private string _Pass = null;
		private Pop3Context _Context = null;
		/// <summary>
		/// Holds the ISpamPicker instances. AddSpamPicker uses Contains to stop the same picker
		/// being added twice.
		/// </summary>
		private System.Collections.IList _SpamPickers = new System.Collections.ArrayList();
		#endregion

		#region Events
		private event MailEventHandler _MailMessageReceived;
		#endregion

		#region Sub Objects
		private MailMessageCollection _ReceivedMessages = new MailMessageCollection();
		private MailMessageCollection _SpamMessages = new MailMessageCollection();
		#endregion

		#region Initializing
		public Pop3Client(string host, int port) : base(host, port)
		{
			// Hooks the collection so that each Add raises MailMessageReceived.
			ReceivedMessages.CollectionChanged +=
				new CollectionChangeEventHandler(AfterMailMessageCollectionChanged);
		}

		/// <summary>
		/// Uses the standard POP3 port, 110.
		/// </summary>
		public Pop3Client(string host) : this(host, 110) {}
		#endregion

		#region De-Serializing
		protected Pop3Client(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			this._Context = (Pop3Context)info.GetValue("Context", typeof(Pop3Context));
			this._AuthType = (Pop3AuthType)info.GetValue("AuthType", typeof(Pop3AuthType));
			this._DeleteAfterReceive = info.GetBoolean("DeleteAfterReceive");
			this._SpamPickers = (System.Collections.IList)info.GetValue("SpamPickers", typeof(System.Collections.IList));
			// Field initializers also run on deserialization, so ReceivedMessages is a new empty
			// collection here and must be hooked again. _User and _Pass stay null.
			ReceivedMessages.CollectionChanged +=
				new CollectionChangeEventHandler(AfterMailMessageCollectionChanged);
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("Context", _Context, typeof(Pop3Context));
			info.AddValue("AuthType", _AuthType, typeof(Pop3AuthType));
			info.AddValue("DeleteAfterReceive", _DeleteAfterReceive);
			info.AddValue("SpamPickers", _SpamPickers);
		}
		#endregion

		public event MailEventHandler MailMessageReceived
		{
			add{ _MailMessageReceived += value; }
			remove{ _MailMessageReceived -= value; }
		}

		/// <summary>
		/// Only Add actions are passed on. Remove and Refresh changes raise no event.
		/// </summary>
		private void AfterMailMessageCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			if (e.Action == CollectionChangeAction.Add)
			{
				OnMailMessageAdded((MailMessage)e.Element);
			}
		}

		protected virtual void OnMailMessageAdded(MailMessage mail)
		{
			// Skips the call when no handler is attached, because invoking a null delegate would
			// throw.
			if (_MailMessageReceived != null)
			{
				_MailMessageReceived(this, new MailEventArgs(mail));
			}
		}

		#region Properties
		/// <summary>
		/// <see cref="Pop3Operation"/>でセットされることを想定.
		/// </summary>
		public bool DeleteAfterReceive
		{
			get{ return _DeleteAfterReceive; }
			set{ _DeleteAfterReceive = value; }
		}
		
		public string User
		{
			get{ return _User; }
			set{ _User = value; }
		}

		public string Pass
		{
			get{ return _Pass; }
			set{ _Pass = value; }
		}

		public Pop3AuthType AuthType
		{
			get{ return _AuthType; }
			set{ _AuthType = value; }
		}

		public Pop3Context Context
		{
			get{ return _Context; }
			set{ _Context = value; }
		}

		public MailMessageCollection ReceivedMessages
		{
			get{ return _ReceivedMessages; }
		}

		public MailMessageCollection SpamMessages
		{
			get{ return _SpamMessages; }
		}

		public void AddSpamPicker(ISpamPicker picker)
		{
			if (!_SpamPickers.Contains(picker))
			{
				_SpamPickers.Add(picker);
			}
		}

		public ISpamPicker[] SpamPickers
		{
			get
			{
				// Returns a new array copied from the list, so changing the array leaves the
				// registered pickers as they are.
				ISpamPicker[] array = (ISpamPicker[])
					Array.CreateInstance(typeof(ISpamPicker), _SpamPickers.Count);
				_SpamPickers.CopyTo(array, 0);
				return array;
			}
		}
		#endregion

		public override bool Connect()
		{
			bool result = base.Connect();
			// Records the time only when the connect succeeded and a context has been assigned.
			if (result == true && _Context != null) _Context.LastConnected = DateTime.Now;
			return result;
		}
		/// <summary>
		/// デフォルトのPOPサーバ操作をし、レスポンスを受信
		/// </summary>
		public IResponseMessage SendReceive()
		{
			// Runs the "ReceiveMessages" operation and casts its result to a response.
			return (IResponseMessage)RunCommand("ReceiveMessages");
		}
		/// <summary>
		/// 任意のコマンドを発行
		/// </summary>
		new public IResponseMessage SendReceive(string command)
		{
 			// Hides the base overload with new, and wraps the raw command text in a Pop3Request.
 			return SendReceive(new Pop3Request(command));
		}
		/// <summary>
		/// Operation内から任意にCallしたい時に使用
		/// ProcessCommandと同じ
		/// 主にETRN引数ありパスのためのメール受信用
		/// </summary>
		public void ReceiveAllMessages()
		{
			RunCommand("ReceiveMessages");
		}
		/// <summary>
		/// The earlier flag is restored afterwards, also when RunCommand throws.
		/// </summary>
		public void ReceiveAllMessages(bool deleteAfterReceive)
		{
			bool previous = _DeleteAfterReceive;
			this.DeleteAfterReceive = deleteAfterReceive;
			try
			{
				RunCommand("ReceiveMessages");
			}
			finally
			{
				_DeleteAfterReceive = previous;
			}
		}

		/// <summary>
		/// Replaces the caller's callback only when the current request is a Pop3Request. Any other
		/// request keeps the callback it was given. Commands are matched by lower-case prefix.
		/// RETR, LIST, UIDL and TOP go to the multi-line check, and every other command goes to the
		/// single-line check.
		/// </summary>
		public override IResponseMessage ReceiveResponse(DataTransferCallback callback)
		{
			if (RequestMessage != null)
			{
				Pop3Request request = RequestMessage as Pop3Request;
				if (request != null)
				{
					string lowerCommand = request.Command.ToLower();
					if (lowerCommand.StartsWith("retr"))
					{
						callback = new DataTransferCallback(OnCheckDropReceiveComplete);
					}
					else if(lowerCommand.StartsWith("list")
						|| lowerCommand.StartsWith("uidl")
						|| lowerCommand.StartsWith("top"))
					{
						callback = new DataTransferCallback(OnCheckDropReceiveComplete);
					}
					else
					{
						callback = new DataTransferCallback(OnCheckResponseComplete);
					}
				}
			}
			return base.ReceiveResponse(callback);
		}
		/// <summary>
		/// Returns true once the buffer holds a whole reply. The checks run in order. First, an
		/// "-ERR" line that ends in CRLF is complete at once. Next, LIST or UIDL with an argument
		/// is a single line: it is complete at CRLF and marks the request "Scan". Otherwise the
		/// reply is complete only at the CRLF "." CRLF terminator. For example, "LIST 3" splits
		/// into ["list", "3"] and is treated as single-line, while a bare "LIST" waits for the
		/// terminator.
		/// </summary>
		private bool OnCheckDropReceiveComplete(byte[] buffer, object state)
		{
			using (ByteBuffer buf = new ByteBuffer(buffer))
			{
				if(buf.StartsWith(Encoding.ASCII.GetBytes("-ERR") )
					&& buf.EndsWith( new byte[]{Ascii.CR, Ascii.LF}))
				{
					return true;
				}
				else if (RequestMessage != null)
				{
					string lowerCommand = ((Pop3Request)RequestMessage).Command.ToLower();
					if (lowerCommand.StartsWith("list") || lowerCommand.StartsWith("uidl"))
					{
						string[] words = lowerCommand.Split(' ');
						// A trailing space, as in "list ", leaves words[1] empty, so that command
						// is treated as the multi-line form.
						if (words.Length >= 2 && words[1].Length > 0)
						{
							if (buf.EndsWith(new byte[]{Ascii.CR, Ascii.LF}))
							{
								((Pop3Request)RequestMessage).SetProperty("Scan", true);
								return true;
							}
							else
							{
								return false;
							}
						}
					}
				}
				byte[] endSign = new byte[]{RFCAscii.CR, RFCAscii.LF, RFCAscii.Period, RFCAscii.CR, RFCAscii.LF};
				if(buf.EndsWith(endSign))
				{
					return true;
				}
			}
			return false;
		}
		private bool OnCheckResponseComplete(byte[] buffer, object state)
		{
			// An empty read never counts as a complete reply.
			if (buffer.Length == 0)
			{
				return false;
			}
			using (ByteBuffer buf = new ByteBuffer(buffer))
			{
				if (buf.EndsWith(new byte[]{Ascii.CR, Ascii.LF}))
				{
					return true;
				}
			}
			return false;
		}
	}
}
