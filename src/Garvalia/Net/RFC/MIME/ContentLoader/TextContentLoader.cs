using System;
using System.Runtime.Serialization;
using Garvalia.Net;
using Garvalia.Net.RFC.MIME;
namespace Garvalia.Net.RFC.MIME.ContentLoader {
  /// <summary>
  /// The content loader of text message.
  /// </summary>
  [Serializable()]
  public class TextContentLoader: DefaultMIMEContentLoader, ISerializable {
    /// <summary>
    /// Constructs TextContentLoader with default configuration.
    /// </summary>
    public TextContentLoader(): base(){
    }
    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    protected TextContentLoader(SerializationInfo info, StreamingContext context): base(info, context){
    }

    /// <summary>
    /// True, if the message is acceptable of this content loader.
    /// </summary>
    public override bool Loadable {
      get {
        // The check is case-insensitive and a null Content-Type is never loadable; the Message
        // must be set first.
        if (Message.ContentType != null && Message.ContentType.ToLower().StartsWith("text/")) {
          return true;
        }
        return false;
      }
    }
  }
}
