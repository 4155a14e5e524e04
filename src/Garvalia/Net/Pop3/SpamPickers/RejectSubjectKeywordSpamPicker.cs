/*
 * Flags a message as spam when its subject contains any keyword from a list that all instances
 * share. The list starts with one keyword added in the static constructor and grows through
 * AddRejectKeyword. Each read or write of the list locks on the class's Type object.
 */
using System;
using System.Collections;

using Garvalia;

namespace Garvalia.Net.Pop3.SpamPickers
{
	/// <summary>
	/// RejectSubjectKeywordSpamPicker の概要の説明です。
	/// </summary>
	[Serializable]
	public class RejectSubjectKeywordSpamPicker : AbstractSpamPicker
	{
		#region Fields

		private static ArrayList _RejectKeywords;

		#endregion

		#region Constructors

		static RejectSubjectKeywordSpamPicker()
		{
			_RejectKeywords = new ArrayList();

			AddRejectKeyword( "未承諾広告※");
		}

		public RejectSubjectKeywordSpamPicker()
		{
		}

		#endregion

		#region Methods

		public static void AddRejectKeyword( string keyword )
		{
			// Adds lock on the type object, as do RejectKeywords and IsSpam when they read the list.
			lock( typeof(RejectSubjectKeywordSpamPicker) )
			{
				_RejectKeywords.Add( keyword );
			}
		}

		#endregion

		#region Properties

		public static string[] RejectKeywords
		{
			get
			{
				lock( typeof(RejectSubjectKeywordSpamPicker) )
				{
					// Returns a copy, so IsSpam can loop over the keywords outside the lock while
					// other threads add more.
					string[] resultKeywords = (string[])Array.CreateInstance( typeof(string), _RejectKeywords.Count );

					_RejectKeywords.CopyTo(resultKeywords);

					return resultKeywords;
				}
			}
		}

		public override bool IsSpam
		{
			get
			{
				string subject = this.Mail.Subject;

				if  ( null != subject && 0 < subject.Length )
				{
					foreach( string keyword in RejectKeywords )
					{
						// IndexOf(string) performs a culture-sensitive substring match; a null or
						// empty subject never reaches this loop and is not spam.
						if ( -1 != subject.IndexOf( keyword ) )
						{
							return true;
						}
					}
				}

				return false;
			}
		}

		#endregion
	}
}
