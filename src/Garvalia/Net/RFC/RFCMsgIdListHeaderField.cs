/*
 * Header field whose body is kept as a parsed RFCMsgIdList when it parses, otherwise as the
 * base-class body. FromBodySource chooses the form and ToBodySource writes from it. The list is
 * serialized under "MsgIdList".
 */
namespace Garvalia.Net.RFC {
	using Garvalia.Net.RFC.Entities;
	using System;
	using System.Runtime.Serialization;
	using System.Text;

	[Serializable]
	public class RFCMsgIdListHeaderField : RFCHeaderField {
		private RFCMsgIdList _MsgIdList = null;
		public RFCMsgIdListHeaderField() : base(Encoding.ASCII) {
		} // RFCMsgIdListHeaderField
		public RFCMsgIdListHeaderField(RFCHeaderField prototype) : base(prototype) {
		} // RFCMsgIdListHeaderField

		protected RFCMsgIdListHeaderField(SerializationInfo info, StreamingContext context) : base(info, context) {
			_MsgIdList = (RFCMsgIdList) info.GetValue("MsgIdList", typeof(RFCMsgIdList));
		} // RFCMsgIdListHeaderField
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("MsgIdList", _MsgIdList, typeof(RFCMsgIdList));
		} // GetObjectData

		protected override void FromBodySource(byte[] source) {
			RFCMsgIdList list = CreateMsgIdList();
			list.MsgIdListSource = source;
			if (list.IsInitialized())
				_MsgIdList = list;
			else {
				// When the list does not initialize, it is cleared and the raw bytes go to the
				// base body, so nothing is lost on output.
				_MsgIdList = null;
				base.FromBodySource(source);
			}
		} // FromBodySource

		protected override byte[] ToBodySource() {
			if (_MsgIdList != null)
				return _MsgIdList.MsgIdListSource;
			else
				return base.ToBodySource();
		} // ToBodySource

		public RFCMsgIdList MsgIdList {
			get {
				return _MsgIdList;
			}
		} // MsgIdList
		protected virtual RFCMsgIdList CreateMsgIdList() {
			RFCMsgIdList list = new RFCMsgIdList();
			// The limit is reduced by the name length plus two: with MaxLineLength 78 and the
			// 10-byte name "References", the list gets 66. NameSource must already be set when
			// this runs.
			list.MaxLineLength = MaxLineLength - (NameSource.Length + 2);
			return list;
		}
	}
}
