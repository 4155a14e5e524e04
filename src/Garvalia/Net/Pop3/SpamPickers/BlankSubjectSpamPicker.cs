/*
 * Flags a message as spam when its subject is null or empty; a subject with at least one
 * character, even only spaces, is not spam.
 */
using System;

using Garvalia;
using Garvalia.Security;
using Garvalia.Security.EncryptTransform;
using Garvalia.Transform;

namespace Garvalia.Net.Pop3.SpamPickers
{
	/// <summary>
	/// BlankSubjectSpamPicker の概要の説明です。
	/// </summary>
	[Serializable]
	public class BlankSubjectSpamPicker : AbstractSpamPicker
	{
		#region Constructors

		public BlankSubjectSpamPicker()
		{
		}

		#endregion

		#region Properties

		public override bool IsSpam
		{
			get
			{
				string subject = this.Mail.Subject;

				if  ( null == subject || 0 >= subject.Length )
				{
					return true;
				}

				return false;
			}
		}

		#endregion
	}
}
