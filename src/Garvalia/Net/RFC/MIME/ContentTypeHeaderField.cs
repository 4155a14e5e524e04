using System;
using System.Text;
using System.Runtime.Serialization;
using Garvalia;
using Garvalia.Operations;
namespace Garvalia.Net.RFC.MIME {
  /// <summary>
  /// Represents a message header field of RFC/MIME messages.
  /// </summary>
  [Serializable()]
  [AsCustomOperation()]
  public class ContentTypeHeaderField: MIMEContentHeaderField, ISerializable {
    /// <summary>
    /// Constructs with copy.
    /// </summary>
    /// <param name="prototype">The prototype</param>
    public ContentTypeHeaderField(RFCHeaderField prototype): base(prototype){
      // Checking runs on copies as well, so copying a multipart field without a boundary adds a
      // new one.
      this.Init();
    }
    /// <summary>
    /// Constructs with default configuration.
    /// </summary>
    /// <param name="type">the Content-Type.</param>
    /// <param name="encoding">The message encoding to use for encoding and 
    /// internal encoding. If a message uses a different character set, the 
    /// encoding and bodysource will be broken. This parameter will be used
    /// as default encoding.</param>
    public ContentTypeHeaderField(string type, Encoding encoding): base("Content-Type", type, encoding){
      this.Init();
    }
    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    protected ContentTypeHeaderField(SerializationInfo info, StreamingContext context): base(info, context){
    }
    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Initialize privates.
    /// </summary>
    /// <exception cref="MIMEException">If init fails, throw.</exception>
    private void Init() {
      string body = base.Body;
      if (body == null || body.Length == 0) {
        // An empty or missing Content-Type is rejected at construction time.
        throw new MIMEException(StringProvider.GetString("5140210005"), "2046");
      }
      // Prefixes are compared in lower case, while the stored body keeps its own case.
      body = body.ToLower();
      // Multipart: set a boundary.
      if (body.StartsWith("multipart/")) {
        // set boundary.
        if (base.GetHeaderFieldParameterBody("boundary") == null) {
          // A boundary is made only when none is present, so one that was parsed is kept as it is.
          string boundary = MIMEContext.GetContext().BoundaryGenerator.Create(null);
          base.SetHeaderFieldParameterBody("boundary", boundary, true);
        }
      } 
      // Text: set charset.
      // Sets encoding to charset
      else if (body.StartsWith("text/")){
        if (base.GetHeaderFieldParameterBody("charset") == null) {
          // A missing charset is filled in from the current encoding, so the header and the
          // encoding agree.
          base.SetHeaderFieldParameterBody("charset", base.Encoding.WebName, true);
        }
        string charset = base.GetHeaderFieldParameterBody("charset");
        // A charset name the runtime does not know leaves the current encoding.
        try {
          base.Encoding = Encoding.GetEncoding(charset);
        }
        catch (ArgumentException) {
        }
      }
    }

    /// <summary>
    /// Gets a limit string used to seperate a message.
    /// This only works where Content-Type='multipart/*'.
    /// </summary>
    public string Boundary {
      get {
        return base.GetHeaderFieldParameterBody("boundary");
      }
      set {
        // Setting the boundary does not check it; a loader rejects a boundary longer than 66
        // characters only when it parses the body.
        base.SetHeaderFieldParameterBody("boundary", value);
      }
    }
    /// <summary>
    /// Gets a MIME type.
    /// </summary>
    public string ContentType {
      get {
        return base.Body;
      }
    }
  }
}
