/*
 * Flags a message as spam when each character of its subject is an ASCII letter, a digit, a space
 * or one of the listed punctuation marks; a null subject is never spam.
 */
using System;

using Garvalia;
using Garvalia.Security;
using Garvalia.Security.EncryptTransform;
using Garvalia.Transform;

namespace Garvalia.Net.Pop3.SpamPickers
{
	/// <summary>
	/// AlphabeticalSubjectSpamPicker の概要の説明です。
	/// </summary>
	[Serializable]
	public class AlphabeticalSubjectSpamPicker : AbstractSpamPicker
	{
		#region Constructors

		public AlphabeticalSubjectSpamPicker()
		{
		}

		#endregion

		#region Properties

		private char[] AlphaDigit
		{
			get	{ return "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ.,1234567890 !#$%&'()=~|\\^-[@]:;\\/{`}*+_?><".ToCharArray(); }
		}

		public override bool IsSpam
		{
			get
			{
				string subject = this.Mail.Subject;

				if ( subject != null )
				{
					foreach ( char c in subject )
					{
						// Any character outside the set, such as a kana letter, makes the subject
						// not spam at once; an empty subject skips the loop and counts as spam.
						if ( -1 == Array.IndexOf( this.AlphaDigit, c ) )
						{
							return false;
						}
					}

					return true;
				}
				else
				{
					return false;
				}
			}
		}

		#endregion
	}
}
