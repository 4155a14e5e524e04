using System;
using System.Runtime.Serialization;
using System.Text;
using Garvalia;
using Garvalia.Net;
using Garvalia.Net.RFC.MIME;
namespace Garvalia.Net.RFC.MIME.ContentLoader {
  /// <summary>
  /// The content loader of multipart message.
  /// </summary>
  [Serializable()]
  public class MultipartContentLoader: IMIMEContentLoader, ISerializable {
    /// <summary>
    /// Constructs MultipartContentLoader with default configuration.
    /// </summary>
    public MultipartContentLoader(): base(){
    }
    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    protected MultipartContentLoader(SerializationInfo info, StreamingContext context): base(){
    }
    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
    }

    /// <summary>
    /// Unlike the default loader, this class keeps its own message and caches the Content-Type
    /// header body when the message is set.
    /// </summary>
    private MIMEMessage _Message = null;
    private string ContentType = null;
    /// <summary>
    /// The message which will be loaded content.
    /// </summary>
    protected MIMEMessage Message {
      get {
        return this._Message;
      }
    }
    /// <summary>
    /// Sets the message.
    /// </summary>
    /// <param name="message">a message which will be loaded content.</param>
    /// <exception cref="System.ArgumentNullException">If parameter message is null.</exception>
    public void SetMessage(MIMEMessage message) {
      if (message == null) {
        throw new ArgumentNullException("message", StringProvider.GetString("5140210001"));
      }
      this._Message = message;
      // Loadable reads this cached value, so a later change to the header is not seen until
      // SetMessage is called again.
      this.ContentType = message.GetHeaderFieldBody("Content-Type");
    }
    /// <summary>
    /// Gets a main content type in this message header.
    /// </summary>
    /// <returns>Returns a main content type.</returns>
    protected string ContentMainType {
      get {
        // Splitting on '/' means "multipart/mixed" gives "multipart" and "mixed"; any other part
        // count gives null.
        string[] types = Message.GetHeaderFieldBody("Content-Type").Split('/');
        if (types.Length == 2) {
          return types[0];
        }
        return null;
      }
    }
    /// <summary>
    /// Gets a sub content type in this message header.
    /// </summary>
    /// <returns>Returns a sub content type.</returns>
    protected string ContentSubType {
      get {
        string[] types = Message.GetHeaderFieldBody("Content-Type").Split('/');
        if (types.Length == 2) {
          return types[1];
        }
        return null;
      }
    }

    /// <summary>
    /// True, if the message is acceptable of this content loader.
    /// </summary>
    public bool Loadable {
      get {
        if (ContentType != null && ContentType.ToLower().StartsWith("multipart/")) {
          return true;
        }
        return false;
      }
    }
    /// <summary>
    /// Creates a new message body part.
    /// </summary>
    /// <returns></returns>
    protected virtual MIMEMessage CreateMessage() {
      string subType = ContentSubType;
      if (subType == null) {
        // A Content-Type without exactly one '/' cannot give a part type, so parsing stops here.
        throw new MIMEException(StringProvider.GetString("5140110002"));
      }
      MIMEMessage message = null;
      // The 'digest' shall be multiple entities witch is 'message/rfc822'.
      if (subType != null && subType.ToLower().Equals("digest")) {
        message = new MIMEMessage(Message.Encoding);
      } else {
        message = new MIMEContentMessage(Message.Encoding);
      }
      return message;
    }

    /// <summary>
    /// Gets a boundary string.
    /// </summary>
    protected string Boundary {
      get {
        string b = Message.GetHeaderFieldParameterBody("Content-Type", "boundary");
        string CRLF = Encoding.ASCII.GetString(new byte[] { RFCAscii.CR, RFCAscii.LF });
        if (b != null) {
          // With boundary "abc" the delimiter is CR LF "--abc", so it matches only at the start of
          // a line.
          return CRLF + "--" + b;
        }
        return null;
      }
    }

    /// <summary>
    /// Loads data into the content from message body source.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <returns>The data which could not be loaded, if any. Otherwise, null.</returns>
    public byte[] LoadToContent(byte[] source) {
      byte[] rv = null;
      if (!Loadable) {
        throw new MIMEException(StringProvider.GetString("5140210004"));
      }
      string boundary = Boundary;
      if (boundary == null) {
        throw new MIMEException(StringProvider.GetString("5140110003"));
      }
      // The length tested includes the leading CR LF and "--", so the raw boundary parameter may
      // be at most 70 characters (RFC 2046 5.1.1).
      if (boundary.Length > 74) {
        throw new MIMEException(StringProvider.GetString("5140110003"), "2046");
      }
      if (boundary != null) {
        // Create buffer.
        using (ByteBuffer buffer = new ByteBuffer(source.Length + 2)) {
          // Add CRLF head.
          buffer.Write(new byte[] { RFCAscii.CR, RFCAscii.LF });
          // Write source
          buffer.Write(source);
          // Find the first header body.
          byte[] firstBound = Encoding.ASCII.GetBytes(boundary);
          byte[] lastBound = Encoding.ASCII.GetBytes(boundary + "--");
          // The closing delimiter is searched after the first one, so an early "--abc--" before
          // the first part is not taken as the end.
          int index = buffer.Find(firstBound, 0);
          // Find the last body.
          int last = buffer.Find(lastBound, index + 1);
          int next = -1;
          // Error occured
          if (index == -1) {
            // Without an opening or closing delimiter the source is handed back whole as unparsed
            // data.
            return source;
          }
          // Not Found 
          if (last == -1) {
            return source;
          }
          // advance to first body.
          rv = buffer.Read(index);
          buffer.Read(firstBound.Length);
          while (true) {
            // find bodies.
            next = buffer.Find(firstBound, index + 1);
            // read message
            byte[] messageSource = buffer.Read(next + 2 - buffer.ReadLength);
            // Skips the rest of the delimiter; the CR LF was already consumed with the part.
            buffer.Read(firstBound.Length - 2);
            // create message.
            MIMEMessage message = this.CreateMessage();
            message.MessageSource = messageSource;
            Message.MIMEMessages.Add(message);
            // The loop ends when the next delimiter is the closing one, so text after "--abc--" is
            // never read.
            if (next == last) {
              break;
            }
            // advance.
            index = next;
          }
        }
      } else {
        return source;
      }
      return rv;
    }
    /// <summary>
    /// Loads data into the message body source from the content.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <returns>The data which could not be loaded, if any. Otherwise, null.</returns>
    public byte[] LoadFromContent(byte[] source) {
      if (!Loadable) {
        throw new GarvaliaException(StringProvider.GetString("5140210004"));
      }
      // With no parts the source is handed back unchanged and the buffer goes unused.
      ByteBuffer buffer = new ByteBuffer();
      if (Message.MIMEMessages.Count > 0) {
        string boundary = Boundary;
        if (boundary != null) {
          byte[] bound = Encoding.ASCII.GetBytes(boundary);
          byte[] lastBound = Encoding.ASCII.GetBytes(boundary + "--");
          // Preamble line, ignored by MIME readers but shown by clients that cannot read
          // multipart.
          byte[] blob = Encoding.ASCII.GetBytes("This is a multipart message in MIME format.");
          buffer.WriteLine(blob);
          foreach (MIMEMessage message in Message.MIMEMessages) {
            buffer.WriteLine(bound);
            byte[] partSource = message.MessageSource;
            // Each part source is written without a line break of its own; the next delimiter
            // supplies one.
            buffer.Write(partSource);
          }
          // The closing delimiter is the boundary followed by "--".
          buffer.WriteLine(lastBound);
          return buffer.ReadAll();
        }
        else {
          throw new MIMEException(StringProvider.GetString("5140110003"));
        }
      } else {
        return source;
      }
    }
  }
}
