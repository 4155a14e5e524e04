/*
 * Wraps another picker and deletes spam on the server by running Pop3DeleCommand with the client's
 * MsgNum property; the wrapped picker's Handle runs only when that deletion throws.
 */
using Garvalia.Net.Mail;

namespace Garvalia.Net.Pop3.SpamPickers
{
	/// <summary>
	/// SpamRemover の概要の説明です。
	/// </summary>
	public class SpamRemover : ISpamPicker
	{
		#region Fields

		private ISpamPicker _Picker = null;

		#endregion

		public SpamRemover( ISpamPicker picker ) : base()
		{
			_Picker = picker;
		}

		#region Methods
		
		public void SetMailMessage( MailMessage mail )
		{
			_Picker.SetMailMessage( mail );
		}

		#endregion

		#region Properties

		public bool IsSpam
		{
			get	{ return _Picker.IsSpam; }
		}

		public void Handle( Pop3Client client, MailMessage mail )
		{
			try
			{
				// MsgNum is set on the client while RETR runs; when it is null, the unboxing
				// throws and the catch falls back to the wrapped picker.
				int msgNum = (int)client.GetProperty("MsgNum");

				client.RunCommand("Pop3DeleCommand", msgNum );
			}
			catch
			{
				_Picker.Handle( client, mail );
			}
		}

		#endregion
	}
}
