using System;
using System.Runtime.Serialization;
using Garvalia.Net;
using Garvalia.Net.RFC.MIME;
namespace Garvalia.Net.RFC.MIME.ContentLoader {
  /// <summary>
  /// The default content loader of RFC/MIME Message.
  /// </summary>
  [Serializable()]
  public class DefaultMIMEContentLoader : IMIMEContentLoader, ISerializable {
    /// <summary>
    /// Stays null until SetMessage is called, so Loadable in subclasses dereferences Message and
    /// throws if no message has been set.
    /// </summary>
    private MIMEMessage _Message = null;

    /// <summary>
    /// Constructs DefaultContentLoader with default configuraton.
    /// </summary>
    public DefaultMIMEContentLoader() {
    }
    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    protected DefaultMIMEContentLoader(SerializationInfo info, StreamingContext context): base(){
    }
    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
    }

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
      // The loader keeps a reference to the message, so later header changes show through Message.
      this._Message = message;
    }

    /// <summary>
    /// True, if the message is acceptable of this content loader.
    /// </summary>
    public virtual bool Loadable {
      get {
        // The default loader accepts every message, so a selector should try it only after the
        // more specific loaders.
        return true;
      }
    }
    /// <summary>
    /// Loads data into the content from message body source.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <returns>The data which could not be loaded, if any. Otherwise, null.</returns>
    public virtual byte[] LoadToContent(byte[] source) {
      // Passes the body through unchanged; the whole source is handed back as data not loaded into
      // the content.
      return source;
    }
    /// <summary>
    /// Loads data into the message body source from the content.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <returns>The data which could not be loaded, if any. Otherwise, null.</returns>
    public virtual byte[] LoadFromContent(byte[] source) {
      // Passes the source through unchanged, so saving gives back exactly what was given.
      return source;
    }
  }
}
