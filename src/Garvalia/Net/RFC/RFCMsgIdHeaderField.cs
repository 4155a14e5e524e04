/*
 * Header field whose body is kept as a parsed RFCMsgId when the raw body parses as one, otherwise
 * as the plain base-class body. FromBodySource picks the form, ToBodySource writes from it, and
 * the parsed id is serialized under "MessageId".
 */
namespace Garvalia.Net.RFC {
	using Garvalia.Net.RFC.Entities;
	using System;
	using System.Runtime.Serialization;
	using System.Text;

	[Serializable]
	public class RFCMsgIdHeaderField : RFCHeaderField, ISerializable {
		private RFCMsgId _MessageId = null;
		public RFCMsgIdHeaderField() : base(Encoding.ASCII) {
		} // RFCMsgIdHeaderField

		public RFCMsgIdHeaderField(RFCHeaderField prototype) : base(prototype) {
		} // RFCMsgIdHeaderField

		protected RFCMsgIdHeaderField(SerializationInfo info, StreamingContext context) : base(info, context) {
			_MessageId = (RFCMsgId) info.GetValue("MessageId", typeof(RFCMsgId));
		} // RFCMsgIdHeaderField
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("MessageId", _MessageId, typeof(RFCMsgId));
		} // GetObjectData

		protected override byte[] ToBodySource() {
			if (_MessageId != null)
				return _MessageId.MsgIdSource;
			else
				return base.ToBodySource();
		} // ToBodySource

		protected override void FromBodySource(byte[] source) {
			RFCMsgId msgId = new RFCMsgId();
			msgId.MsgIdSource = source;
			if (msgId.IsInitialized())
				_MessageId = msgId;
			else {
				// An unparsed body leaves MessageId null and keeps the raw bytes in the base, so
				// output still reproduces them.
				_MessageId = null;
				base.FromBodySource(source);
			}
		} // FromBodySource

		public RFCMsgId MessageId {
			get {
				return _MessageId;
			}
			set {
				// An assigned id is what ToBodySource writes next; assigning null makes it fall
				// back to the base body.
				_MessageId = value;
			}
		}
	}
}
