using System;
using System.IO;
using Garvalia;
using Garvalia.Operations;
using Garvalia.Net;
using Garvalia.Net.RFC.MIME;
namespace Garvalia.Net.RFC.MIME.MIMEOperations {
  /// <summary>
  /// A binary body save operation.
  /// </summary>
  public class SaveBinaryBodyOperation: CustomOperationBase {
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
      // Only content messages carry a binary body; any other target is not supported.
      MIMEContentMessage message = opr as MIMEContentMessage;
      if (message == null) {
        throw new System.NotSupportedException(StringProvider.GetString("1040110020"));
      }
      // FileMode.Create overwrites an existing file of the same name.
      Stream stream = new FileStream(fileName, FileMode.Create);
      try {
        byte[] source = message.BinaryBody;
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
          // The stream is closed on every path, so the file handle is released even when the write
          // fails.
          stream.Close();
          stream = null;
        }
      }
    }
  }
}
