/*
 * Implements an SMTP client on top of RFCClient, with the request, response, exception and shared
 * context types it uses. Sending a mail or a list of mails runs the "SendMessage" command through
 * the base class, while a raw command string is wrapped in an SmtpRequest and sent directly. When
 * a request is pending, the client supplies its own completion check, which waits until the final
 * reply line has arrived. SmtpResponse turns any reply that starts with '4' or '5' into an
 * SmtpException, so callers only ever receive success replies as a Status. A successful Connect
 * stamps the time on the client's SmtpContext, if one is set.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using Garvalia;
using Garvalia.Net.RFC;
using Garvalia.Net.Mail;
using Garvalia.Operations;

namespace Garvalia.Net.Smtp
{
    /// <summary>
    /// Authentication mechanisms the client can choose from; new clients start with Login.
    /// </summary>
    public enum SmtpAuthType : int
    {
        Plain = 0,
        Login = 1,
        CramMD5 = 2,
    }

    [Serializable]
    [SmtpOperations.SmtpOperation(
        "Garvalia.Net.Smtp.SmtpOperations.SmtpListenOperation," +
        "Garvalia.Net.Smtp.SmtpOperations.BeforeSendOperation," +
        "Garvalia.Net.Smtp.SmtpOperations.SendMessageOperation," +
        "Garvalia.Net.Smtp.SmtpOperations.SmtpHeloCommandOperation," +
        "Garvalia.Net.Smtp.SmtpOperations.SmtpMailFromCommandOperation," +
        "Garvalia.Net.Smtp.SmtpOperations.SmtpRcptToCommandOperation," +
        "Garvalia.Net.Smtp.SmtpOperations.SmtpRcptCcCommandOperation," +
        "Garvalia.Net.Smtp.SmtpOperations.SmtpRcptBccCommandOperation," +
        "Garvalia.Net.Smtp.SmtpOperations.SmtpDataCommandOperation," +
        "Garvalia.Net.Smtp.SmtpOperations.SmtpRsetCommandOperation," +
        "Garvalia.Net.Smtp.SmtpOperations.SmtpQuitCommandOperation," +
        "Garvalia.Net.Smtp.SmtpOperations.AfterSendOperation," +
        "Garvalia.Net.Smtp.SmtpOperations.SmtpEhloCommandOperation," +
        "Garvalia.Net.Smtp.SmtpOperations.SmtpAuthCommandOperation," +
        "Garvalia.Net.Smtp.SmtpOperations.SmtpAuthPlainCommandOperation," +
        "Garvalia.Net.Smtp.SmtpOperations.SmtpAuthLoginCommandOperation," +
        "Garvalia.Net.Smtp.SmtpOperations.SmtpAuthCramMD5CommandOperation")]
    [AsCustomOperation]
    public class SmtpClient : RFCClient, ISerializable
    {
        /// <summary>
        /// Private backing event behind the public MailMessageSent accessors; OnMailMessageSent
        /// raises it.
        /// </summary>
        private event MailEventHandler _MailMessageSent;

        private SmtpAuthType _AuthType = SmtpAuthType.Login;
        private bool _UseESMTP = false;
        private string _User = null;
        private string _Pass = null;
        private string _LocalHost = null;
        /// <summary>
        /// Null by default, so Connect records no time until a context is assigned. The client does
        /// not fall back to SmtpContext.GetContext().
        /// </summary>
        private SmtpContext _Context = null;

        public SmtpClient(string host, int port) : base(host, port)
        {
        }

        public SmtpClient(string host) : this(host, 25)
        {
        }

        /// <summary>
        /// User and Pass are not written by GetObjectData, so after a round trip through
        /// serialization they stay null and must be set again before authenticating.
        /// </summary>
        protected SmtpClient(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _AuthType = SmtpAuthType.Login;
            _UseESMTP = false;
            _User = null;
            _Pass = null;
            _LocalHost = null;
            _Context = null;
            _Context = (SmtpContext)info.GetValue("Context", typeof(SmtpContext));
            _AuthType = (SmtpAuthType)info.GetValue("AuthType", typeof(SmtpAuthType));
            _UseESMTP = (bool)info.GetValue("UseESMTP", typeof(bool));
            _LocalHost = info.GetString("LocalHost");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Context", _Context, typeof(SmtpContext));
            info.AddValue("AuthType", _AuthType);
            info.AddValue("UseESMTP", _UseESMTP);
            info.AddValue("LocalHost", _LocalHost);
        }

        public event MailEventHandler MailMessageSent
        {
            add { _MailMessageSent += value; }
            remove { _MailMessageSent -= value; }
        }

        /// <summary>
        /// The null check skips raising the event when nobody has subscribed; handlers receive this
        /// client and the mail wrapped in MailEventArgs.
        /// </summary>
        internal void OnMailMessageSent(MailMessage mail)
        {
            if (_MailMessageSent != null)
            {
                _MailMessageSent.Invoke(this, new MailEventArgs(mail));
            }
        }

        public bool UseESMTP
        {
            get { return _UseESMTP; }
            set { _UseESMTP = value; }
        }

        public SmtpAuthType AuthType
        {
            get { return _AuthType; }
            set { _AuthType = value; }
        }

        public string LocalHost
        {
            get { return _LocalHost; }
            set { _LocalHost = value; }
        }

        public string User
        {
            get { return _User; }
            set { _User = value; }
        }

        public string Pass
        {
            get { return _Pass; }
            set { _Pass = value; }
        }

        public SmtpContext Context
        {
            get { return _Context; }
            set { _Context = value; }
        }

        /// <summary>
        /// LastConnected is updated only when the base connect reports success and a context is
        /// attached.
        /// </summary>
        public override bool Connect()
        {
            bool result = base.Connect();
            if (result && _Context != null)
            {
                _Context.LastConnected = DateTime.Now;
            }
            return result;
        }

        /// <summary>
        /// Both mail overloads wrap their argument as the single element of the argument array for
        /// the "SendMessage" command and cast the result to IResponseMessage.
        /// </summary>
        public IResponseMessage SendReceive(MailMessage mail)
        {
            return (IResponseMessage)base.RunCommand("SendMessage", new object[] { mail });
        }

        public IResponseMessage SendReceive(IList mails)
        {
            return (IResponseMessage)base.RunCommand("SendMessage", new object[] { mails });
        }

        /// <summary>
        /// A raw command bypasses the named operations. It is encoded by SmtpRequest as ASCII, and
        /// no line ending is added, so the string must already carry any terminator the server
        /// needs.
        /// </summary>
        public IResponseMessage SendReceive(string command)
        {
            return base.SendReceive((IRequestMessage)new SmtpRequest(command));
        }

        /// <summary>
        /// While a request message is outstanding, the caller's callback is replaced by the SMTP
        /// completion check; otherwise the caller's callback is passed through unchanged.
        /// </summary>
        public override IResponseMessage ReceiveResponse(DataTransferCallback callback)
        {
            if (base.RequestMessage != null)
            {
                callback = new DataTransferCallback(ResponseReceiveCompleteCallback);
            }
            return base.ReceiveResponse(callback);
        }

        /// <summary>
        /// Returning false means the reply is not complete yet. An empty buffer is always treated
        /// as incomplete.
        /// </summary>
        private static bool ResponseReceiveCompleteCallback(byte[] buffer, object state)
        {
            if (buffer.Length == 0)
            {
                return false;
            }
            using (ByteBuffer recvBytes = new ByteBuffer(buffer))
            {
                byte[] line = null;
                byte[] lastLine = null;
                // Only the last line matters, so each line read overwrites the previous one.
                while ((line = recvBytes.ReadLine()) != null)
                {
                    lastLine = line;
                }
                // An SMTP reply is complete when its last line has a space right after the
                // three-digit code (a dash there marks a continuation line) and the buffer ends in
                // CRLF. For "250-SIZE\r\n250 OK\r\n" the last line is "250 OK", so the reply is
                // complete. A line too short to hold the code yet is not.
                if (lastLine.Length > 3 && lastLine[3] == Ascii.SP && recvBytes.EndsWith(new byte[] { Ascii.CR, Ascii.LF }))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }

    [Serializable]
    public class SmtpContext : Context
    {
        public SmtpContext()
        {
        }

        /// <summary>
        /// Stores DateTime.MinValue as the starting LastConnected entry, so a context that has
        /// never recorded a connect reads MinValue rather than a missing value.
        /// </summary>
        protected override void InitEntries()
        {
            base.SetData("LastConnected", DateTime.MinValue);
        }

        protected SmtpContext(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Lazily creates one shared static instance on first use. If SetContext stores null, the
        /// next call creates a fresh instance.
        /// </summary>
        public static SmtpContext GetContext()
        {
            if (_Me == null)
            {
                _Me = new SmtpContext();
            }
            return _Me;
        }

        public static void SetContext(SmtpContext context)
        {
            _Me = context;
        }

        /// <summary>
        /// The getter casts the stored entry to DateTime, so the entry must always hold a DateTime
        /// value.
        /// </summary>
        public DateTime LastConnected
        {
            get { return (DateTime)base.GetData("LastConnected"); }
            set { base.SetData("LastConnected", value); }
        }

        private static SmtpContext _Me = null;
    }

    [Serializable]
    public class SmtpException : Exception
    {
        public SmtpException(string message) : base(message)
        {
        }

        public SmtpException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class SmtpRequest : RFCMessage, IRequestMessage
    {
        /// <summary>
        /// Starts empty rather than null, so a request built from bytes falls through to _Data in
        /// ToMessageSource.
        /// </summary>
        private string _Command = string.Empty;
        /// <summary>
        /// Filled by FromMessageSource. It is not serialized, so only Command survives a round
        /// trip.
        /// </summary>
        private byte[] _Data = null;

        public SmtpRequest(string command) : base(System.Text.Encoding.ASCII)
        {
            _Command = command;
        }

        public SmtpRequest(byte[] data) : base(System.Text.Encoding.ASCII)
        {
            base.MessageSource = data;
        }

        protected SmtpRequest(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _Command = info.GetString("Command");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Command", _Command);
        }

        public string Command
        {
            get { return _Command; }
        }

        /// <summary>
        /// A non-empty command takes priority over raw data; with neither present, an empty byte
        /// array is returned. For example, new SmtpRequest("QUIT") yields the four ASCII bytes of
        /// "QUIT".
        /// </summary>
        protected override byte[] ToMessageSource()
        {
            if (_Command != null && _Command.Length > 0)
            {
                return System.Text.Encoding.ASCII.GetBytes(_Command);
            }
            else if (_Data != null)
            {
                return _Data;
            }
            else
            {
                return new byte[0];
            }
        }

        protected override void FromMessageSource(byte[] source)
        {
            _Data = source;
        }

        /// <summary>
        /// Each request produces a fresh, empty SmtpResponse for the reply to be read into.
        /// </summary>
        public IResponseMessage CreateResponse()
        {
            return new SmtpResponse();
        }

        public override string ToString()
        {
            return _Command;
        }
    }

    public class SmtpResponse : RFCMessage, IResponseMessage
    {
        private string _Status = string.Empty;
        /// <summary>
        /// Serialized under the SmtpRequest type, so a stored value that is not an SmtpRequest
        /// cannot round-trip.
        /// </summary>
        private IRequestMessage _LastRequest = null;

        public SmtpResponse() : base(System.Text.Encoding.ASCII)
        {
        }

        protected SmtpResponse(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _Status = info.GetString("Status");
            _LastRequest = (IRequestMessage)info.GetValue("LastRequest", typeof(SmtpRequest));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Status", _Status);
            info.AddValue("LastRequest", _LastRequest, typeof(SmtpRequest));
        }

        public IRequestMessage LastRequest
        {
            get { return _LastRequest; }
            set { _LastRequest = value; }
        }

        public string Status
        {
            get { return _Status; }
        }

        /// <summary>
        /// Only the first byte is checked. "550 no such user" throws an SmtpException carrying the
        /// whole reply text, while "250 OK" becomes Status. An empty source passes the check and
        /// leaves Status empty.
        /// </summary>
        protected override void FromMessageSource(byte[] source)
        {
            if (source.Length > 0 &&
                (source[0] == RFCAscii.Digit4 ||
                 source[0] == RFCAscii.Digit5))
            {
                throw new SmtpException(System.Text.Encoding.ASCII.GetString(source));
            }
            _Status = System.Text.Encoding.ASCII.GetString(source);
            // null is passed to the base rather than the source bytes, after the text has already
            // been captured in _Status.
            base.FromMessageSource(null);
        }

        public override string ToString()
        {
            return _Status;
        }
    }

    /// <summary>
    /// Two outcomes, with Complete as the zero value.
    /// </summary>
    public enum SendResult : int
    {
        Complete = 0,
        Failed = 1,
    }
}
