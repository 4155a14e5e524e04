using System;
using System.Text;
using System.Runtime.Serialization;
using Garvalia;
using Garvalia.Net;
using Garvalia.Operations;
namespace Garvalia.Net.RFC.MIME {
  /// <summary>
  /// Represents a message header field of RFC/MIME messages.
  /// </summary>
  [Serializable()]
  [AsCustomOperation()]
  public class MIMEHeaderField: RFCStructuredHeaderField, ISerializable {
    /// <summary>
    /// See MIMEHeaderField(System.Text.Encoding, string) .
    /// </summary>
    /// <param name="encoding">The message encoding to use for encoding and 
    /// internal encoding. If a message uses a different character set, the 
    /// encoding and bodysource will be broken. This parameter will be used
    /// as default encoding.</param>
    protected MIMEHeaderField(Encoding encoding): base(encoding) {
    }
    /// <summary>
    /// Constructs with copy.
    /// </summary>
    /// <param name="prototype">The prototype</param>
    public MIMEHeaderField(RFCHeaderField prototype): base(prototype) {
    }
    /// <summary>
    /// Constructs with default configuration.
    /// </summary>
    /// <param name="name">The header field name.</param>
    /// <param name="body">The body of this header.</param>
    /// <param name="encoding">The message encoding to use for encoding and 
    /// internal encoding. If a message uses a different character set, the 
    /// encoding and bodysource will be broken. This parameter will be used
    /// as default encoding.</param>
    public MIMEHeaderField(string name, string body, Encoding encoding) : base(name, body, encoding) {
    }

    /// <summary>
    /// This is required to serialize.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context.</param>
    protected MIMEHeaderField(SerializationInfo info, StreamingContext context): base(info, context){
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
    /// See RFCEntity.EncodeBody(byte[]).
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected override byte[] EncodeBody(byte[] value) {
      MIMETransform transform = new MIMETransform(base.Encoding);
      // Leaves room on the first line for the name and ": ". With a line limit of 76 and
      // "Subject", that gives 76 - (2 + 7) = 67 bytes.
      return base.EncodeBody(transform.Encode(value, base.MaxLineLength - (2 + base.NameSource.Length)));
    }
    /// <summary>
    /// See RFCEntity.DecodeBody(byte[]).
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected override byte[] DecodeBody(byte[] value) {
      MIMETransform transform = new MIMETransform(base.Encoding);
      // The base class decodes first, then MIME encoded words are decoded from its result.
      byte[] rv = transform.Decode(base.DecodeBody(value));
      // The field takes the charset found in the encoded words only when something was actually
      // decoded.
      if (transform.Encoded) {
        base.Encoding = transform.Encoding;
      }
      return rv;
    }
   
    /// <summary>
    /// Adds a header field parameter.
    /// </summary>
    /// <param name="parameter"></param>
    protected override void AddRFCHeaderFieldParameter(RFCHeaderFieldParameter parameter) {
      string name = parameter.Name;
      // If the parameter is multiple-file one in MIME/RFC
      if (parameter.Name.IndexOf("*") != -1) {
        string[] names = parameter.Name.Split('*');
        name = names[0];
        // Checks the related parameters 
        RFCHeaderFieldParameter otherParameter = base.GetRFCHeaderFieldParameter(name);
        // If this is the first parameter
        if (otherParameter == null) {
          // The first part seen becomes the parent, and later parts with the same base name are
          // attached to it.
          base.AddRFCHeaderFieldParameter(new MIME2231HeaderFieldParameter(parameter));
          return;
        }
        MIME2231HeaderFieldParameter parent = otherParameter as MIME2231HeaderFieldParameter;
        if (parent != null) {
          // If this parameter is MIME, add to subparameters.
          parent.AddSubParameter(parameter);
          return;
        }
      }
      // Not MIME.
      base.AddRFCHeaderFieldParameter(new MIMEHeaderFieldParameter(parameter));
    }
  }
}
