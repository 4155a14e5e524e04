using System;
using System.Text;
using System.Runtime.Serialization;
using Garvalia;
using Garvalia.Operations;
namespace Garvalia.Net.RFC.MIME {
  /// <summary>
  /// Represents a Content-* header field of MIME messages.
  /// </summary>
  [Serializable()]
  [AsCustomOperation()]
  public class MIMEContentHeaderField: MIMEHeaderField, ISerializable {
    /// <summary>
    /// Constructs with copy.
    /// </summary>
    /// <param name="prototype">The prototype</param>
    public MIMEContentHeaderField(RFCHeaderField prototype): base(prototype){
    }
    /// <summary>
    /// Constructs with default configuration.
    /// </summary>
    /// <param name="name">The header field name.</param>
    /// <param name="body">The body of this header.</param>
    /// <param name="encoding">The message encoding to use for encoding and 
    /// internal encoding.</param>
    public MIMEContentHeaderField(string name, string body, Encoding encoding): base(name, body, encoding){
    }
    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    protected MIMEContentHeaderField(SerializationInfo info, StreamingContext context): base(info, context){
    }
    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }
  }
}
