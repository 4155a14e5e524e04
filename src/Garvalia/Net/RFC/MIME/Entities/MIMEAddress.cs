using System;
using System.Runtime.Serialization;
using System.Text;
using Garvalia;
using Garvalia.Net;
using Garvalia.Net.RFC.Entities;
using Garvalia.Transform;
namespace Garvalia.Net.RFC.MIME.Entities {
  /// <summary>
  /// Represents an address for message objects of the Internet Message Format.
  /// </summary>
  [Serializable()]
  public class MIMEAddress: RFCAddress, ISerializable {
    /// <summary>
    /// See RFCAddress.RFCAddress(Encoding).
    /// </summary>
    /// <param name="encoding"></param>
    public MIMEAddress(Encoding encoding): base(encoding) {
    }
    /// <summary>
    /// See RFCAddress.RFCAddress(RFCAddress).
    /// </summary>
    /// <param name="prototype"></param>
    public MIMEAddress(RFCAddress prototype): base(prototype){
    }
    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    protected MIMEAddress(SerializationInfo info, StreamingContext context): base(info, context){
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
    /// See RFCAddress.EncodeBody(byte[]).
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected override byte[] EncodeBody(byte[] value) {
      MIMETransform transform = new MIMETransform(base.Encoding);
      return base.EncodeBody(transform.Encode(value, base.MaxLineLength));
    }
    /// <summary>
    /// See RFCAddress.DecodeBody(byte[]).
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected override byte[] DecodeBody(byte[] value) {
      ITransform transform = new MIMETransform(base.Encoding);
      byte[] decoded = transform.Decode(base.DecodeBody(value));
      // Unlike the header field, the entity always takes the transform's encoding, even when
      // nothing was encoded.
      base.Encoding = ((MIMETransform)transform).Encoding;
      return decoded;
    }
    public override RFCGroup CreateGroup() {
      // The group inherits this address's encoding and line limit, so nested entities fold and
      // decode the same way.
      RFCGroup rv = new MIMEGroup(base.Encoding);
      rv.MaxLineLength = base.MaxLineLength;
      return rv;
    }
    public override RFCMailBox CreateMailBox() {
      // The mailbox inherits this address's encoding and line limit, so nested entities fold and
      // decode the same way.
      RFCMailBox rv = new MIMEMailBox(base.Encoding);
      rv.MaxLineLength = base.MaxLineLength;
      return rv;
    }
  }
}
