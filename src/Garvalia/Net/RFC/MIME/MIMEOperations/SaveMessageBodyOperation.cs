using System;
using System.IO;
using Garvalia;
using Garvalia.Operations;
using Garvalia.Net;
using Garvalia.Net.RFC.MIME;
namespace Garvalia.Net.RFC.MIME.MIMEOperations {
  /// <summary>
  /// A message body save operation.
  /// </summary>
  public class SaveMessageBodyOperation: CustomOperationBase {
    /// <summary>
    /// Operates the message body to a output stream.
    /// </summary>
    /// <param name="opr">a target message.</param>
    /// <exception cref="System.ArgumentException">If parameter's length isn't 1.</exception>
    public override void Operate(IOperatable opr) {
      string fileName = null;
      // init parameters.
      object[] parameters = GetParameters();
      if (parameters == null) {
        throw new ArgumentNullException("parameters", StringProvider.GetString("1040110005"));
      }
      if (parameters.Length != 1) {
        throw new ArgumentException(StringProvider.GetString("1040110006"), "parameters");
      }
      // A non-string parameter leaves fileName null, so the FileStream constructor throws before
      // the stream exists.
      if (parameters.Length > 0 && parameters[0] is string) {
        fileName = (string)parameters[0];
      }
      RFCMessage message = opr as RFCMessage;
      if (message == null) {
        throw new System.NotSupportedException(StringProvider.GetString("1040110020"));
      }
      // FileMode.Create overwrites an existing file of the same name.
      Stream stream = new FileStream(fileName, FileMode.Create);
      try {
        byte[] source = null;
        // Both branches read BodySource, so MIME and plain RFC messages are saved the same way.
        if (message is MIMEMessage) {
          source = message.BodySource;
        }
        else {
          source = message.BodySource;
        }
        stream.Write(source, 0, source.Length);
        stream.Flush();
      }
      catch (IOException e) {
        // I/O errors are rethrown as they are, while any other failure is wrapped in a
        // GarvaliaException.
        throw e;
      }
      catch (Exception e) {
        throw new GarvaliaException(StringProvider.GetString("1040110003"), e);
      }
      finally {
        if (stream != null) {
          stream.Close();
          stream = null;
        }
      }
    }
  }
}
