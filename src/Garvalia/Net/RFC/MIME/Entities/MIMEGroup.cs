using System;
using System.Runtime.Serialization;
using System.Text;
using Garvalia;
using Garvalia.Net;
using Garvalia.Net.RFC.Entities;
using Garvalia.Transform;
namespace Garvalia.Net.RFC.MIME.Entities {
  /// <summary>
  /// The address group of RFC/MIME.
  /// </summary>
  [Serializable()]
  public class MIMEGroup: RFCGroup, ISerializable {
    /// <summary>
    /// See RFCGroup(System.Text.Encoding)
    /// </summary>
    /// <param name="encoding"></param>
    public MIMEGroup(Encoding encoding): base(encoding) {
    }
    /// <summary>
    /// Constructs with copy.
    /// </summary>
    /// <param name="prototype">The prototype</param>
    public MIMEGroup(RFCGroup prototype): base(prototype) {
    }
    /// <summary>
    /// Constructs with default configuration. 
    /// </summary>
    /// <param name="name">The group name.</param>
    /// <param name="body">The group body</param>
    /// <param name="encoding"></param>
    public MIMEGroup(string name, string body, Encoding encoding): base(name, body, encoding) {
    }
    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    protected MIMEGroup(SerializationInfo info, StreamingContext context): base(info, context){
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
    /// See RFCGroup.EncodeBody(byte).
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected override byte[] EncodeBody(byte[] value) {
      MIMETransform transform = new MIMETransform(base.Encoding);
      // Encoded words are made first and the base class formats the result; the line limit is not
      // reduced for the name.
      return base.EncodeBody(transform.Encode(value, base.MaxLineLength));
    }
    /// <summary>
    /// See RFCGroup.DecodeBody(byte).
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected override byte[] DecodeBody(byte[] value) {
      ITransform transform = new MIMETransform(base.Encoding);
      byte[] decoded = transform.Decode(base.DecodeBody(value));
      // Always takes the transform's encoding, so the group's encoding follows the last decoded
      // body or name.
      base.Encoding = ((MIMETransform)transform).Encoding;
      return decoded;
    }
    /// <summary>
    /// See RFCGroup.EncodeName(byte).
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected override byte[] EncodeName(byte[] value) {
      MIMETransform transform = new MIMETransform(base.Encoding);
      return base.EncodeName(transform.Encode(value, base.MaxLineLength));
    }
    /// <summary>
    /// See RFCGroup.DecodeName(byte).
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected override byte[] DecodeName(byte[] value) {
      ITransform transform = new MIMETransform(base.Encoding);
      byte[] decoded = transform.Decode(base.DecodeName(value));
      // Decoding the name also replaces the encoding, so decoding name and body in turn leaves the
      // encoding of the later one.
      base.Encoding = ((MIMETransform)transform).Encoding;
      return decoded;
    }
    protected override RFCMailBox CreateMailBox() {
      // Member mailboxes inherit the group's encoding and line limit.
      RFCMailBox rv = new MIMEMailBox(base.Encoding);
      rv.MaxLineLength = base.MaxLineLength;
      return rv;
    }
  }
}
