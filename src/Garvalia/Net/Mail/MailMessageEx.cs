namespace Garvalia.Net.Mail
{
	using System.Security;
	using System.Text;

	using Garvalia.Net.RFC;
	using Garvalia.Net.RFC.MIME;
	using Garvalia.Net.RFC.Entities;
	using Garvalia.Net.Mail.MailOperations;

	/// <summary>
	/// Typed wrappers over the named operations. Each name must match an operation listed in
	/// MailMessage's MailOperation attribute, and the casts require the operation to return exactly
	/// that type, or they throw InvalidCastException.
	/// </summary>
	public class MailMessageEx : MailMessage
	{
		/// <summary>
		/// Constructor. Inits the message using the given encoding
		/// </summary>
		/// <param name="encoding">The encoding to use in the body</param>
		public MailMessageEx(Encoding encoding) : base(encoding)
		{
		}

		/// <summary>
		/// Constructor. Copies the given message's encoding and source
		/// </summary>
		/// <param name="prototype">The message to copy</param>
		public MailMessageEx(MailMessageEx prototype) : base(prototype)
		{
		}

		/// <summary>
		/// Constructor. Inits the message using the given MailContext
		/// </summary>
		/// <param name="context">The current MailContext</param>
		public MailMessageEx(MailContext context) : base(context)
		{
		}

		public void AddAttachment(MIMEContentMessage attachment)
		{
			RunCommand("AddAttachment", attachment);
		}
		/// <summary>
		/// Creates the part from the file, then adds it, in two separate operations.
		/// </summary>
		public void AddAttachment(string filename)
		{
			AddAttachment(CreateAttachment(filename));
		}
		public void AddMailMessage(MIMEContentMessage message)
		{
			RunCommand("AddMailMessage", message);
		}
		public void AddSignature(string signature)
		{
			RunCommand("AddSignature", signature);
		}
		public MIMEContentMessage CreateAttachment(string filename)
		{
			return (MIMEContentMessage)RunCommand("CreateAttachment", filename);
		}
		public MIMEContentMessage[] GetAttachments()
		{
			return (MIMEContentMessage[])RunCommand("GetAttachments");
		}
		public MailMessage GetForwarding()
		{
			return (MailMessage)RunCommand("GetForwarding");
		}
		public MIMEContentMessage[] GetMailMessages()
		{
			return (MIMEContentMessage[])RunCommand("GetMailMessages");
		}
		public MIMEContentMessage GetQuotedMessage()
		{
			return (MIMEContentMessage)RunCommand("GetQuotedMessage");
		}
		public MailMessage GetReply()
		{
			return (MailMessage)RunCommand("GetReply");
		}
		public void RemoveAttachment(MIMEContentMessage attachment)
		{
			RunCommand("RemoveAttachment", attachment);
		}
		public void RemoveMailMessage(MIMEContentMessage message)
		{
			RunCommand("RemoveMailMessage", message);
		}
		public void SimpleMail(string from, string to, string subject, string body)
		{
			RunCommand("SimpleMail", from, to, subject, body);
		}
		/// <summary>
		/// Unboxing to bool throws if the operation returns null or a non-boolean value.
		/// </summary>
		public bool ValidateEmailAddress(string address)
		{
			return (bool)RunCommand("ValidateEmailAddress", address);
		}
		public void AddTo(string displayName, string addrSpec)
		{
			RunCommand("AddTo", displayName, addrSpec);
		}
		public void AddCc(string displayName, string addrSpec)
		{
			RunCommand("AddCc", displayName, addrSpec);
		}
		public void AddBcc(string displayName, string addrSpec)
		{
			RunCommand("AddBcc", displayName, addrSpec);
		}
		/// <summary>
		/// The group is added to the address-list header field named by fieldName, such as "To" or
		/// "Cc"; the group's own name is its display name.
		/// </summary>
		public void AddGroup(string fieldName, RFCGroup group)
		{
			RunCommand("AddGroup", fieldName, group);
		}

	}
}
