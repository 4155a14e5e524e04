using System;
using System.Runtime.Serialization;
using System.Text;
using Garvalia;
using Garvalia.Net;
using Garvalia.Net.RFC.Entities;
using Garvalia.Transform;
namespace Garvalia.Net.RFC.MIME.Entities {
  /// <summary>
  /// The mailbox of RFC/MIME.
  /// </summary>
  [Serializable()]
  public class MIMEMailBox: RFCMailBox, ISerializable {
    /// <summary>
    /// See RFCMailBox(System.Text.Encoding).
    /// </summary>
    /// <param name="encoding">The message encoding to use for encoding and 
    /// internal encoding. If a message uses a different character set, the 
    /// encoding and bodysource will be broken. This parameter will be used
    /// as default encoding.</param>
    public MIMEMailBox(Encoding encoding): base(encoding) {
    }
    /// <summary>
    /// Constructs with copy.
    /// </summary>
    /// <param name="prototype">The prototype</param>
    public MIMEMailBox(RFCMailBox prototype): base(prototype) {
    }
    /// <summary>
    /// Constructs with default configuration
    /// </summary>
    /// <param name="name">The mail box name.</param>
    /// <param name="addrSpec">The addr-spec.</param>
    /// <param name="encoding">The message encoding to use for encoding and 
    /// internal encoding. If a message uses a different character set, the 
    /// encoding and bodysource will be broken. This parameter will be used
    /// as default encoding.</param>
    public MIMEMailBox(string name, string addrSpec, Encoding encoding): base(name, addrSpec, encoding) {
    }
    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    protected MIMEMailBox(SerializationInfo info, StreamingContext context): base(info, context){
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
    /// See RFCMailBox.EncodeBody(byte[]).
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
    /// See RFCMailBox.DecodeBody(byte[]).
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected override byte[] DecodeBody(byte[] value) {
      ITransform transform = new MIMETransform(base.Encoding);
      byte[] decoded = transform.Decode(base.DecodeBody(value));
      // Always takes the transform's encoding, so the mailbox's encoding follows the last decoded
      // body or name.
      base.Encoding = ((MIMETransform)transform).Encoding;
      return decoded;
    }
    /// <summary>
    /// See RFCMailBox.EncodeName(byte[]).
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected override byte[] EncodeName(byte[] value) {
      MIMETransform transform = new MIMETransform(base.Encoding);
      return base.EncodeName(transform.Encode(value, base.MaxLineLength));
    }
    /// <summary>
    /// See RFCMailBox.DecodeName(byte[]).
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected override byte[] DecodeName(byte[] value) {
      ITransform transform = new MIMETransform(base.Encoding);
      byte[] decoded = transform.Decode(base.DecodeName(value));
      // Decoding the display name also replaces the encoding used by later encoding of the
      // address.
      base.Encoding = ((MIMETransform)transform).Encoding;
      return decoded;
    }
  }
}
