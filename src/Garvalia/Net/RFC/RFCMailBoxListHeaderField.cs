/*
 * Header field whose body is held as a parsed RFCMailBoxList when the raw body parses as one, and
 * as the plain base-class body otherwise. FromBodySource decides which form is kept and
 * ToBodySource writes from that same form. The list is carried through serialization under the key
 * "MailBoxList".
 */
namespace Garvalia.Net.RFC {
	using Garvalia.Net.RFC.Entities;
	using System;
	using System.Runtime.Serialization;
	using System.Text;

	[Serializable]
	public class RFCMailBoxListHeaderField : RFCHeaderField, ISerializable {
		private RFCMailBoxList _MailBoxList = null;
		public RFCMailBoxListHeaderField() : base(Encoding.ASCII) {
		} // RFCMailBoxListHeaderField

		public RFCMailBoxListHeaderField(RFCHeaderField prototype) : base(prototype) {
		} // RFCMailBoxListHeaderField

		protected RFCMailBoxListHeaderField(SerializationInfo info, StreamingContext context) : base(info, context) {
			_MailBoxList = (RFCMailBoxList) info.GetValue("MailBoxList", typeof(RFCMailBoxList));
		} // RFCMailBoxListHeaderField


		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("MailBoxList", _MailBoxList, typeof(RFCMailBoxList));
		} // GetObjectData

		protected override void FromBodySource(byte[] source) {
			RFCMailBoxList mailBoxList = CreateMailBoxList();
			// The list's line limit is MaxLineLength less the name length plus two bytes: with a
			// limit of 78 and the name "To", the list gets 74. NameSource must already be set when
			// the body is parsed.
			mailBoxList.MaxLineLength = MaxLineLength - (NameSource.Length + 2);
			mailBoxList.MailBoxListSource = source;
			if (mailBoxList.IsInitialized())
				_MailBoxList = mailBoxList;
			else {
				// When the list does not initialize, the raw bytes go to the base body, so the
				// text is still kept and written back unchanged.
				_MailBoxList = null;
				base.FromBodySource(source);
			}
		} // FromBodySource

		protected override byte[] ToBodySource() {
			if (_MailBoxList != null)
				return _MailBoxList.MailBoxListSource;
			else
				return base.ToBodySource();
		} // ToBodySource

		public RFCMailBoxList MailBoxList {
			get {
				return _MailBoxList;
			}
		} // MailBoxList

		/// <summary>
		/// Overridable factory so a subclass can supply its own list type; FromBodySource applies
		/// the line limit after creation.
		/// </summary>
		protected virtual RFCMailBoxList CreateMailBoxList() {
			return new RFCMailBoxList(Encoding);
		}
	}
}
