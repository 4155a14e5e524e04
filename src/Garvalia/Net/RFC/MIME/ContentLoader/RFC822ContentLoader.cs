using System;
using System.Runtime.Serialization;
using Garvalia.Net;
using Garvalia.Net.RFC.MIME;
namespace Garvalia.Net.RFC.MIME.ContentLoader {
  /// <summary>
  /// The content loader of RFC822 Message.
  /// </summary>
  [Serializable()]
  public class RFC822ContentLoader: IMIMEContentLoader, ISerializable {
    /// <summary>
    /// Constructs RFC822ContentLoader with default configuration.
    /// </summary>
    public RFC822ContentLoader(): base(){
    }
    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    protected RFC822ContentLoader(SerializationInfo info, StreamingContext context): base(){
    }
    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
    }

    /// <summary>
    /// Stays null until SetMessage is called, so Loadable and both load methods throw if no message
    /// has been set.
    /// </summary>
    private MIMEMessage _Message = null;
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
    }

    /// <summary>
    /// True, if the message is acceptable of this content loader.
    /// </summary>
    public bool Loadable {
      get {
        // Only the exact type "message/rfc822" is accepted, ignoring case; parameters after the
        // type make it fail.
        if (this._Message.ContentType != null && this._Message.ContentType.ToLower().Equals("message/rfc822")) {
          return true;
        }
        return false;
      }
    }
    /// <summary>
    /// Loads data into the content from message body source.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <returns>The data which could not be loaded, if any. Otherwise, null.</returns>
    public byte[] LoadToContent(byte[] source) {
      // The whole body becomes one nested message with the parent encoding, and nothing is handed
      // back as unloaded.
      MIMEMessage message = new MIMEMessage(this._Message.Encoding);
      message.MessageSource = source;
      this._Message.MIMEMessages.Add(message);
      return null;
    }
    /// <summary>
    /// Loads data into the message body source from the content.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <returns>The data which could not be loaded, if any. Otherwise, null.</returns>
    public byte[] LoadFromContent(byte[] source) {
      using (ByteBuffer buffer = new ByteBuffer()) {
        // Only a single nested message is written; with none, or more than one, the result is
        // empty.
        if (this._Message.MIMEMessages.Count == 1) {
          buffer.Write(this._Message.MIMEMessages[0].MessageSource);
        }
        return buffer.ReadAll();
      }
    }
  }
}
