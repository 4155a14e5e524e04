/*
 * Wraps another picker and passes SetMailMessage and IsSpam straight to it. When handling spam, it
 * prefixes the raw Subject header with "[SPAM?]" and sets X-SpamPossibility to High. It then calls
 * the wrapped picker's Handle.
 */
using Garvalia.Net.Mail;
using Garvalia.Net.RFC;

namespace Garvalia.Net.Pop3.SpamPickers
{
	/// <summary>
	/// SpamMarker の概要の説明です。
	/// </summary>
	public class SpamMarker : ISpamPicker
	{
		#region Fields

		private ISpamPicker _Picker = null;

		#endregion

		public SpamMarker( ISpamPicker picker ) : base()
		{
			_Picker = picker;
		}

		#region Methods

		public void SetMailMessage( MailMessage mail )
		{
			_Picker.SetMailMessage( mail );
		}

		#endregion

		#region Methods

		public bool IsSpam
		{
			get	{ return _Picker.IsSpam; }
		}

		public void Handle( Pop3Client client, MailMessage mail )
		{
			try
			{
				RFCHeaderField subjectField = mail.GetCustomHeaderField("Subject");

				if ( null != subjectField )
				{
					byte[] oldSubject = subjectField.BodySource;

					using ( ByteBuffer buffer = new ByteBuffer() )
					{
						// The subject is rebuilt from raw bytes, so "Hello" becomes "[SPAM?]",
						// then RFCAscii.FoldingWhiteSpace, then the unchanged original bytes of
						// "Hello".
						buffer.Write(System.Text.Encoding.ASCII.GetBytes("[SPAM?]") );
						buffer.Write(RFCAscii.FoldingWhiteSpace );
						buffer.Write( oldSubject );

						subjectField.BodySource = buffer.ReadAll();
					}

					// This header is added only when the message has a Subject field to rewrite.
					mail.SetHeaderFieldBody( "X-SpamPossibility", "High", true );
				}
			}
			finally
			{
				// Runs even when the rewrite throws, so the message still reaches the wrapped
				// picker.
				_Picker.Handle( client, mail );
			}
		}

		#endregion
	}
}
