/*
 * Builds an attachment part from a file on disk and returns it as the operation's result, without
 * adding it to the message. The file's bytes are read into a ByteBuffer. The MIME type is looked
 * up from the extension through the message's "GetMIMEType" command. Content-Type and
 * Content-Disposition are then set, with the file name as their name and filename parameters.
 */
namespace Garvalia.Net.Mail.MailOperations {
	using System;
	using System.IO;
	using Garvalia;
	using Garvalia.Operations;
	using Garvalia.Net.RFC.MIME;

	public class CreateAttachmentOperation : CustomOperationBase {

		public override void Operate(IOperatable opr) {
			string fname = null;
			string disp = "attachment";
			MIMEContentMessage msg = null;
			object[] prms = base.GetParameters();
			if(prms == null) {
				throw new ArgumentNullException();
			}
			// The first parameter, the path, is required. An optional second one sets the
			// disposition and must be exactly "attachment" or "inline" (case-sensitive). The
			// default is "attachment".
			if(prms.Length > 0) {
				if(prms[0] is string) {
					fname = (string)prms[0];
				} else {
					throw new ArgumentException();
				}
				if(prms.Length > 1) {
					if(prms[1] is string) {
						disp = (string)prms[1];
						if(!disp.Equals("attachment") && !disp.Equals("inline")) {
							throw new ArgumentException(StringProvider.GetString("5140110007"), "2046");
						}
					} else {
						throw new ArgumentException();
					}
				}
			} else {
				throw new ArgumentException();
			}

			MailMessage mail = opr as MailMessage;
			if(mail == null) {
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

			if(fname != null) {
				// The stream is opened before the try block, so an open failure throws from here
				// and is not wrapped. The finally block closes the stream on every later path.
				Stream strm = new FileStream(fname, FileMode.Open, FileAccess.Read);
				// Only the last path segment is used as the name. For example, a path ending in
				// report.pdf gives the name report.pdf and the extension .pdf.
				string ext = Path.GetExtension(fname);
				string pathName = Path.GetFileName(fname);
				try {
					using(ByteBuffer buf = new ByteBuffer()) {
						int onebyt;
						// Bytes are copied one at a time until ReadByte returns -1 at the end of
						// the stream.
						while((onebyt = strm.ReadByte()) != -1) {
							buf.Write((byte)onebyt);
						}
						msg = new MIMEContentMessage(mail.Encoding);
						string mime = (string)mail.RunCommand("GetMIMEType", new object[]{ext});
						msg.SetHeaderFieldBody("Content-Type", mime, true);
						msg.SetHeaderFieldParameterBody("Content-Type", "name", pathName, true);
						msg.SetHeaderFieldBody("Content-Disposition", disp, true);
						msg.SetHeaderFieldParameterBody("Content-Disposition", "filename", pathName, true);
						msg.BinaryBody = buf.ReadAll();
						this.SetResult(msg);
					}
				} catch(FileNotFoundException ex) {
					throw ex;
				} catch(IOException ex) {
					throw ex;
				} catch(Exception ex) {
					// Errors other than I/O errors are wrapped in GarvaliaException.
					throw new GarvaliaException(ex.Message, ex);
				} finally {
					if(strm != null) {
						strm.Close();
						strm = null;
					}
				}
			}
		}
	}
}
