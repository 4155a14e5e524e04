using System;
using System.Runtime.Serialization;
using Garvalia;
using Garvalia.Operations;
namespace Garvalia.Net.RFC.MIME {
  /// <summary>
  /// Represents the Content-Description header field of MIME messages.
  /// </summary>
  [Serializable()]
  [AsCustomOperation()]
  public class ContentDescriptionHeaderField: MIMEContentHeaderField, ISerializable {
    /// <summary>
    /// Constructs with copy.
    /// </summary>
    /// <param name="prototype">The prototype</param>
    public ContentDescriptionHeaderField(RFCHeaderField prototype): base(prototype){
    }
    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    protected ContentDescriptionHeaderField(SerializationInfo info, StreamingContext context): base(info, context){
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
    /// Content-Description is free text (RFC 2045), so its body is never parsed.
    /// </summary>
    public override bool IsUnstructured {
      get { return true; }
    }
  }
}
