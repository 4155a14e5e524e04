using System;
using Garvalia;
using Garvalia.Operations;
using Garvalia.Net;
using Garvalia.Net.RFC.MIME;
using Garvalia.Net.RFC.MIME.MediaType;
namespace Garvalia.Net.RFC.MIME.MIMEOperations {
  /// <summary>
  /// An operation which gets a media type.
  /// </summary>
  public class GetMIMETypeOperation: CustomOperationBase {
    /// <summary>
    /// Gets the media type of the MIME type given as the parameter.
    /// </summary>
    /// <param name="opr">a target message.</param>
    /// <exception cref="System.ArgumentException">If parameter's length isn't 1 or the parameter isn't a string.</exception>
    public override void Operate(IOperatable opr) {
      string mime = null;
      // init parameters.
      object[] parameters = GetParameters();
      // Exactly one string parameter, the MIME type name, is required; anything else throws before
      // the lookup is made.
      if (parameters != null) {
        if (parameters.Length == 1) {
          if (parameters[0] is string) {
            mime = (string)parameters[0];
          }
          else {
            throw new ArgumentException(StringProvider.GetString("1040110007"), "parameters");
          }
        }
        else {
          throw new ArgumentException(StringProvider.GetString("1040110006"), "parameters");
        }
      }
      else {
        throw new ArgumentNullException(StringProvider.GetString("1040110005"));
      }
      // The media type that is found becomes the operation result.
      SetResult(Garvalia.Net.RFC.MIME.MediaType.MediaType.GetMediaType(mime));
    }
  }
}
