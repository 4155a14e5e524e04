namespace Garvalia.Net.Mail
{
	using System;
	using System.Security;
	using System.Text;
	using System.Runtime.Serialization;
	using System.IO;

	using Garvalia.Net.RFC;
	using Garvalia.Net.RFC.MIME;
	using Garvalia.Net.RFC.Entities;
	using Garvalia.Operations;
	using Garvalia.Net.Mail.MailOperations;

	/// <summary>
	/// Selects which body part Body reads and writes: PlainText maps to the text/plain part, Html
	/// to the text/html part.
	/// </summary>
	public enum TextType
	{
		PlainText,
		Html
	}

	/// <summary>
	/// Represents a internet message compatible with the RFC822 specification.
	/// Used by mail oriented clients and servers to send and receive messages
	/// across the internet.
	/// </summary>
	[Serializable,
	MailOperation(
		"Garvalia.Net.Mail.MailOperations.AddAttachmentOperation," +
		"Garvalia.Net.Mail.MailOperations.AddMailMessageOperation," +
		"Garvalia.Net.Mail.MailOperations.RemoveMailMessageOperation," +
		"Garvalia.Net.Mail.MailOperations.RemoveAttachmentOperation," +
		"Garvalia.Net.Mail.MailOperations.CreateAttachmentOperation," +
		"Garvalia.Net.Mail.MailOperations.GetMailMessagesOperation," +
		"Garvalia.Net.Mail.MailOperations.GetAttachmentsOperation," +
		"Garvalia.Net.Mail.MailOperations.GetForwardingOperation," +
		"Garvalia.Net.Mail.MailOperations.GetReplyOperation," +
		"Garvalia.Net.Mail.MailOperations.GetQuotedMessageOperation," +
		"Garvalia.Net.Mail.MailOperations.SimpleMailOperation," +
		"Garvalia.Net.Mail.MailOperations.ValidateEmailAddressOperation," +
		"Garvalia.Net.Mail.MailOperations.AddSignatureOperation," +
		"Garvalia.Net.Mail.MailOperations.AddMailBoxOperation," +
		"Garvalia.Net.Mail.MailOperations.AddAddressOperation," +
		"Garvalia.Net.Mail.MailOperations.AddToOperation," +
		"Garvalia.Net.Mail.MailOperations.AddCcOperation," +
		"Garvalia.Net.Mail.MailOperations.AddBccOperation," +
		"Garvalia.Net.Mail.MailOperations.AddGroupOperation"
	)]
	[Garvalia.Operations.AsCustomOperation]
	public class MailMessage : MIMEMessage, ISerializable
	{
		/// <summary>
		/// Constructor. Inits the message using the given encoding
		/// </summary>
		/// <param name="encoding">The encoding to use in the body</param>
		public MailMessage(Encoding encoding) : base(encoding) {}

		/// <summary>
		/// Constructor. Copies the given message's encoding and source
		/// </summary>
		/// <param name="prototype">The message to copy</param>
		public MailMessage(MailMessage prototype) : base(prototype) {}

		/// <summary>
		/// Constructor. Inits the message using the given MailContext
		/// </summary>
		/// <param name="context">The current MailContext</param>
		public MailMessage(MailContext context) : base(Encoding.GetEncoding(context.DefaultCharset))
		{
			// The sender comes from the context on every construction; Reply-To is only set when
			// the context supplies one, so an absent value leaves the header unset rather than
			// empty.
			this.From = context.GetSenderAddress();
			if(context.ReplyTo != null)
			{
				this.ReplyTo = context.ReplyTo;
			}
			// The signature goes into the body here only when it is not meant to be added on
			// sending, so it is not written twice. The leading CRLF keeps it on its own line under
			// whatever text is typed above it.
			if(context.AddSignature && context.SignatureText != null && !context.AddSignatureOnSending)
			{
				this.Body = "\r\n" + context.SignatureText;
			}
		}

		/// <summary>
		/// Restores the base message first, then the text type. The "DefaultTextType" key must
		/// match the one written in GetObjectData.
		/// </summary>
		protected MailMessage (SerializationInfo info, StreamingContext context) : base (info, context)
		{
			_DefaultTextType = (TextType)info.GetValue("DefaultTextType", typeof(TextType));
		}

		public override void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("DefaultTextType", _DefaultTextType, typeof(TextType));
		}

		#region [Properties]
		/// <summary>
		/// Specifies the default type of the body.
		/// </summary>
		public TextType DefaultTextType
		{
			get{return _DefaultTextType;}
			set{_DefaultTextType = value;}
		}

		/// <summary>
		/// Defaults to PlainText, so Body targets the text/plain part until the caller changes it.
		/// </summary>
		private TextType _DefaultTextType = TextType.PlainText;

		/// <summary>
		/// Specifies the Received header field (see RFC 822 for detail)
		/// </summary>
		public string Received
		{
			get
			{
				return GetHeaderFieldBody("Received");
			}
			set
			{
				SetHeaderFieldBody("Received", value, true);
			}
		}

		/// <summary>
		/// Specifies the Return-Path header field (see RFC 822 for detail)
		/// </summary>
		public string ReturnPath
		{
			get
			{
				return GetHeaderFieldBody("Return-Path");
			}
			set
			{
				SetHeaderFieldBody("Return-Path", value, true);
			}
		}

		/// <summary>
		/// Specifies the Reply-To header field (see RFC 822 for detail)
		/// </summary>
		public string ReplyTo
		{
			get
			{
				return GetHeaderFieldBody("Reply-To");
			}
			set
			{
				SetHeaderFieldBody("Reply-To", value, true);
			}
		}

		/// <summary>
		/// Specifies the Recent-Reply-To header field (see RFC 822 for detail)
		/// </summary>
		public string RecentReplyTo
		{
			get
			{
				return GetHeaderFieldBody("Recent-Reply-To");
			}
			set
			{
				SetHeaderFieldBody("Recent-Reply-To", value, true);
			}
		}

		/// <summary>
		/// Specifies the Date header field (see RFC 822 for detail).
		/// </summary>
		public string Date
		{
			get
			{
				return GetHeaderFieldBody("Date");
			}
			set
			{
				SetHeaderFieldBody("Date", value, true);
			}
		}

		
		/// <summary>
		/// Returns the Date header body as DateTime.
		/// </summary>
		public DateTime GetDate()
		{
			// Only a Date field parsed as a date-time field gives a value. A missing or unparsed
			// Date yields DateTime.MinValue rather than an exception, so callers must test for
			// that value.
			RFCHeaderField field = GetCustomHeaderField("Date");
			if(field != null && field is RFCDateTimeHeaderField && ((RFCDateTimeHeaderField)field).RFCDateTime != null)
			{
				return ((RFCDateTimeHeaderField)field).RFCDateTime.ToDateTime();
			}
			else
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Specifies the Recent-Date header field (see RFC 822 for detail)
		/// </summary>
		public string RecentDate
		{
			get
			{
				return GetHeaderFieldBody("Recent-Date");
			}
			set
			{
				SetHeaderFieldBody("Recent-Date", value, true);
			}
		}

		/// <summary>
		/// Specifies the From header field (see RFC 822 for detail)
		/// </summary>
		public string From
		{
			get
			{
				return GetHeaderFieldBody("From");
			}
			set
			{
				SetHeaderFieldBody("From", value, true);
			}
		}

		/// <summary>
		/// Specifies the Recent-From header field (see RFC 822 for detail)
		/// </summary>
		public string RecentFrom
		{
			get
			{
				return GetHeaderFieldBody("Recent-From");
			}
			set
			{
				SetHeaderFieldBody("Recent-From", value, true);
			}
		}

		/// <summary>
		/// Specifies the Sender header field (see RFC 822 for detail)
		/// </summary>
		public string Sender
		{
			get
			{
				return GetHeaderFieldBody("Sender");
			}
			set
			{
				SetHeaderFieldBody("Sender", value, true);
			}
		}

		/// <summary>
		/// Specifies the Recent-Sender header field (see RFC 822 for detail)
		/// </summary>
		public string RecentSender
		{
			get
			{
				return GetHeaderFieldBody("Recent-Sender");
			}
			set
			{
				SetHeaderFieldBody("Recent-Sender", value, true);
			}
		}

		/// <summary>
		/// Specifies the To header field (see RFC 822 for detail)
		/// </summary>
		public string To
		{
			get
			{
				return GetHeaderFieldBody("To");
			}
			set
			{
				SetHeaderFieldBody("To", value, true);
			}
		}

		/// <summary>
		/// Specifies the Recent-To header field (see RFC 822 for detail)
		/// </summary>
		public string RecentTo
		{
			get
			{
				return GetHeaderFieldBody("Recent-To");
			}
			set
			{
				SetHeaderFieldBody("Recent-To", value, true);
			}
		}

		/// <summary>
		/// Specifies the Cc header field (see RFC 822 for detail)
		/// </summary>
		public string Cc
		{
			// Cc uses the lowercase name "cc", and the Recent variants below use "Recent-cc" and
			// "Recent-bcc". Whether lookups are case sensitive depends on the base header methods.
			get
			{
				return GetHeaderFieldBody("cc");
			}
			set
			{
				SetHeaderFieldBody("cc", value, true);
			}
		}

		/// <summary>
		/// Specifies the Recent-cc header field (see RFC 822 for detail)
		/// </summary>
		public string RecentCc
		{
			get
			{
				return GetHeaderFieldBody("Recent-cc");
			}
			set
			{
				SetHeaderFieldBody("Recent-cc", value, true);
			}
		}

		/// <summary>
		/// Specifies the Bcc header field (see RFC 822 for detail)
		/// </summary>
		public string Bcc
		{
			get
			{
				return GetHeaderFieldBody("Bcc");
			}
			set
			{
				SetHeaderFieldBody("Bcc", value, true);
			}
		}

		/// <summary>
		/// Specifies the Recent-bcc header field (see RFC 822 for detail)
		/// </summary>
		public string RecentBcc
		{
			get
			{
				return GetHeaderFieldBody("Recent-bcc");
			}
			set
			{
				SetHeaderFieldBody("Recent-bcc", value, true);
			}
		}

		/// <summary>
		/// Specifies the Message-ID header field (see RFC 822 for detail)
		/// </summary>
		public string MessageId
		{
			get
			{
				return GetHeaderFieldBody("Message-ID");
			}
			set
			{
				SetHeaderFieldBody("Message-ID", value, true);
			}
		}

		/// <summary>
		/// Specifies the Recent-Message-ID header field (see RFC 822 for detail)
		/// </summary>
		public string RecentMessageId
		{
			get
			{
				return GetHeaderFieldBody("Recent-Message-ID");
			}
			set
			{
				SetHeaderFieldBody("Recent-Message-ID", value, true);
			}
		}

		/// <summary>
		/// Specifies the In-Reply-To header field (see RFC 822 for detail)
		/// </summary>
		public string InReplyTo
		{
			get
			{
				return GetHeaderFieldBody("In-Reply-To");
			}
			set
			{
				SetHeaderFieldBody("In-Reply-To", value, true);
			}
		}

		/// <summary>
		/// Specifies the References header field (see RFC 822 for detail)
		/// </summary>
		public string References
		{
			get
			{
				return GetHeaderFieldBody("References");
			}
			set
			{
				SetHeaderFieldBody("References", value, true);
			}
		}

		/// <summary>
		/// Specifies the Keywords header field (see RFC 822 for detail)
		/// </summary>
		public string Keywords
		{
			get
			{
				return GetHeaderFieldBody("Keywords");
			}
			set
			{
				SetHeaderFieldBody("Keywords", value, true);
			}
		}

		/// <summary>
		/// Specifies the Comments header field (see RFC 822 for detail)
		/// </summary>
		public string Comments
		{
			get
			{
				return GetHeaderFieldBody("Comments");
			}
			set
			{
				SetHeaderFieldBody("Comments", value, true);
			}
		}

		/// <summary>
		/// Specifies the Encrypted header field (see RFC 822 for detail)
		/// </summary>
		public string Encrypted
		{
			get
			{
				return GetHeaderFieldBody("Encrypted");
			}
			set
			{
				SetHeaderFieldBody("Encrypted", value, true);
			}
		}

		/// <summary>
		/// Specifies the Subject header field (see RFC 822 for detail)
		/// </summary>
		public string Subject
		{
			get
			{
				return GetHeaderFieldBody("Subject");
			}
			set
			{
				SetHeaderFieldBody("Subject", value, true);
			}
		}
		#endregion

		#region [Overriden methods]
		/// <summary>
		/// Parses the message from a byte array containing a message source
		/// </summary>
		/// <param name="source">The source in bytes</param>
		protected override void FromMessageSource(byte[] source)
		{
			// After the headers are parsed by the base, the whole source is also loaded into a
			// single content part, so the body can be read through MIMEMessages. Headers therefore
			// appear in both this message and that part, which replaces the parts held before.
			this.MIMEMessages.Clear();
			base.FromMessageSource(source);
			MIMEContentMessage msg = new MIMEContentMessage(Encoding);
			msg.MessageSource = source;
			this.MIMEMessages.Add(msg);
		}

		/// <summary>
		/// Builds the message source
		/// </summary>
		/// <returns>A byte array containing the message source</returns>
		protected override byte[] ToMessageSource()
		{
			// Every built source is stamped with this header, replacing any earlier value.
			this.SetHeaderFieldBody("X-PoweredBy", "Garvalia.Net.Mail Tryout Version", true);
			// Missing MIME-Version and Message-ID are filled in just before building, so they are
			// written into the header source below. This also changes the message object itself.
			if(MIMEVersion == null)
			{
				MIMEVersion = "1.0";
			}
			if(MessageId == null)
			{
				MessageId = MailContext.GetContext().GetMessageId();
			}

			using(ByteBuffer buffer = new ByteBuffer())
			{
				buffer.Write(this.HeaderSource);

				// Exactly one content part is supported. Its headers follow the message headers
				// directly, then a blank CRLF line separates them from the part body. Zero or
				// several parts throw.
				if(this.MIMEMessages.Count == 1)
				{
					MIMEMessage msg = this.MIMEMessages[0];
					buffer.Write(msg.HeaderSource);
					buffer.Write(new byte[]{RFCAscii.CR, RFCAscii.LF});
					buffer.Write(msg.BodySource);
				}
				else
				{
					throw new MailException(StringProvider.GetString("7040110002"));
				}

				return buffer.ReadAll();
			}
		}

		/// <summary>
		/// Content-* fields are silently dropped at message level, since they belong to the content
		/// parts. The name is compared in lower case, so "Content-Type" and "content-type" are both
		/// caught.
		/// </summary>
		public override void AddHeaderField(RFCHeaderField header)
		{
			string name = header.Name.ToLower();
			if(!name.StartsWith("content-"))
			{
				base.AddHeaderField(header);
			}
		}

		protected override string GetBody(byte[] body)
		{
			// The body text is taken from the first part whose content type exactly equals the
			// media type chosen by DefaultTextType. The incoming byte array is not used.
			MIMEMessage[] messages = (MIMEMessage[])RunCommand("GetMailMessages");
			string mediaType = "text/plain";
			switch(DefaultTextType)
			{
				case TextType.PlainText:
					mediaType = "text/plain";
					break;
				case TextType.Html:
					mediaType = "text/html";
					break;
				// Any unknown enum value falls back to text/plain, matching the default.
				default:
					mediaType = "text/plain";
					break;
			}

			if(messages != null)
			{
				foreach(MIMEMessage msg in messages)
				{
					if(msg.ContentType != null && msg.ContentType.Equals(mediaType))
					{
						return msg.Body;
					}
				}
			}
			
			// Returns an empty string, not null, when no part matches.
			return string.Empty;
		}

		/// <summary>
		/// Uses the same text-type-to-media-type mapping as GetBody, so a value written through
		/// Body is read back from the same part.
		/// </summary>
		protected override byte[] SetBody(string body)
		{
			string mediaType = "text/plain";
			switch(DefaultTextType)
			{
				case TextType.PlainText:
					mediaType = "text/plain";
					break;
				case TextType.Html:
					mediaType = "text/html";
					break;
				default:
					mediaType = "text/plain";
					break;
			}
			return SetBody(body, mediaType);
		}

		protected byte[] SetBody(string body, string mediaType)
		{
			// A null or empty media type is treated as text/plain.
			if(mediaType == null || mediaType.Length == 0)
			{
				mediaType = "text/plain";
			}
			MIMEMessage msg = null;
			MIMEMessage[] messages = (MIMEMessage[])RunCommand("GetMailMessages");
			if (messages != null && messages.Length > 0)
			{
				foreach(MIMEMessage mimeMsg in messages)
				{
					if(mimeMsg.ContentType != null && mimeMsg.ContentType.Equals(mediaType))
					{
						msg = mimeMsg;
						break;
					}
				}
            }

			// The first existing part of that exact type is reused so its text is replaced, not
			// duplicated. Otherwise a new part is created using the message encoding.
			bool created = (msg == null);
			if(msg == null)
			{
				msg = new MIMEContentMessage(Encoding);
				msg.ContentType = mediaType;
			}

			msg.Body = body;
			// Only a new part is handed to the AddMailMessage operation; a reused one is already
			// in place. Body bytes stay empty because the content lives in the parts.
			if(created)
			{
				RunCommand("AddMailMessage", msg);
			}
			return new byte[0];
		}

		protected override Encoding GetEncoding()
		{
			// The encoding of the first content part takes precedence over the message encoding.
			// With no parts the base encoding is used.
			MIMEContentMessage[] messages = (MIMEContentMessage[])RunCommand("GetMailMessages");
			if (messages != null && messages.Length > 0)
			{
				return messages[0].Encoding;
            }
            return base.GetEncoding();
		}

		#endregion
	}

	/// <summary>
	/// A collection of mail messages.
	/// </summary>
	[Serializable]
	public class MailMessageCollection : System.Collections.CollectionBase, System.Collections.ICollection, System.Collections.IEnumerable, ISerializable
	{
		public MailMessageCollection() : base()
		{
		}

		/// <summary>
		/// The mails are written and read one by one, after their count. Event subscribers are
		/// excluded, through NonSerialized on the handler field.
		/// </summary>
		protected MailMessageCollection (SerializationInfo info, StreamingContext context)
		{
			int count = info.GetInt32("Count");
			for(int i = 0; i < count; i++)
			{
				InnerList.Add(info.GetValue("MailMessage" + i, typeof(MailMessage)));
			}
		}

		public virtual void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Count", Count);
			for(int i = 0; i < Count; i++)
			{
				info.AddValue("MailMessage" + i, this[i], typeof(MailMessage));
			}
		}

		public MailMessage this[int index]
		{
			get
			{
				return (MailMessage)List[index];
			}
		}


		public int Add(MailMessage value)
		{
			return List.Add(value);
		}

		public int IndexOf(MailMessage value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, MailMessage value)
		{
			List.Insert(index, value);
		}

		public void Remove(MailMessage value)
		{
			List.Remove(value);
		}

		public bool Contains(MailMessage value)
		{
			return (List.Contains(value));
		}

		protected override void OnInsert(int index, object value)
		{
			// Non-MailMessage items are rejected through the untyped IList path too. The event
			// fires only after the check passes.
			if(value is MailMessage == false)
			{
				throw new ArgumentException(StringProvider.GetString("7040110003"), "value");
			}
			if(_CollectionChanged != null)
			{
				_CollectionChanged(this, new System.ComponentModel.CollectionChangeEventArgs(System.ComponentModel.CollectionChangeAction.Add, value));
			}
		}

		protected override void OnRemove(int index, object value)
		{
			if(value is MailMessage == false)
			{
				throw new ArgumentException(StringProvider.GetString("7040110003"), "value");
			}
			if(_CollectionChanged != null)
			{
				_CollectionChanged(this, new System.ComponentModel.CollectionChangeEventArgs(System.ComponentModel.CollectionChangeAction.Remove, value));
			}
		}

		/// <summary>
		/// Replacing an item validates the type but raises no CollectionChanged event.
		/// </summary>
		protected override void OnSet(int index, object oldValue, object newValue)
		{
			if(newValue is MailMessage == false)
			{
				throw new ArgumentException(StringProvider.GetString("7040110003"), "newValue");
			}
		}
		
		protected override void OnValidate(object value)
		{
			if(value is MailMessage == false)
			{
				throw new ArgumentException(StringProvider.GetString("7040110003"));
			}
		}

		[field: NonSerializedAttribute()]
		private System.ComponentModel.CollectionChangeEventHandler _CollectionChanged = null;
		public event System.ComponentModel.CollectionChangeEventHandler CollectionChanged
		{
			add
			{
				_CollectionChanged += value;
			}
			remove
			{
				_CollectionChanged -= value;
			}
		}
	}

	public delegate void MailEventHandler (object sender, MailEventArgs e);
}
