using System;
using System.Runtime.Serialization;
using System.Text;
using Garvalia;
using Garvalia.Net;
using Garvalia.Net.RFC.Entities;
using Garvalia.Transform;
namespace Garvalia.Net.RFC.MIME.Entities {
  /// <summary>
  /// The address list of RFC/MIME.
  /// </summary>
  [Serializable()]
  public class MIMEAddressList: RFCAddressList, ISerializable {
    /// <summary>
    /// See RFCAddressList.RFCAddressList(System.Text.Encoding) .
    /// </summary>
    /// <param name="encoding">The message encoding to use for encoding and 
    /// internal encoding. If a message uses a different character set, the 
    /// encoding and bodysource will be broken. This parameter will be used
    /// as default encoding.</param>
    public MIMEAddressList(Encoding encoding): base(encoding) {
    }
    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    protected MIMEAddressList(SerializationInfo info, StreamingContext context): base(info, context){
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
    /// See RFCAddressList.EncodeBody(byte[]).
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected override byte[] EncodeBody(byte[] value) {
      MIMETransform transform = new MIMETransform(base.Encoding);
      return base.EncodeBody(transform.Encode(value, base.MaxLineLength));
    }
    /// <summary>
    /// See RFCAddressList.DecodeBody(byte[]).
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected override byte[] DecodeBody(byte[] value) {
      ITransform transform = new MIMETransform(base.Encoding);
      byte[] decoded = transform.Decode(base.DecodeBody(value));
      // Always takes the transform's encoding after decoding, even when the body had no encoded
      // words.
      base.Encoding = ((MIMETransform)transform).Encoding;
      return decoded;
    }
    protected override RFCAddress CreateAddress() {
      // Each address created inherits the list's encoding and line limit.
      RFCAddress rv = new MIMEAddress(base.Encoding);
      rv.MaxLineLength = base.MaxLineLength;
      return rv;
    }
  }
}
