using System;
using System.Runtime.Serialization;

namespace Garvalia.Net.RFC
{
	/// <summary>
	/// RFC client primitive.
	/// </summary>
	[Serializable]
	public abstract class RFCClient : AbstractNetClient
	{
		private IRequestMessage _RequestMessage = null;
		private IResponseMessage _ResponseMessage = null;
		/// <summary>
		/// Constructs a new instanse of RFCClient.
		/// </summary>
		protected RFCClient() {}
		/// <summary>
		/// Constructs a new instanse of RFCClient.
		/// </summary>
		/// <param name="host">Server Host</param>
		/// <param name="port">Server Port</param>
		protected RFCClient(string host, int port) : base(host, port) {}
		/// <summary>
		/// Constructs a new instanse of RFCClient with serialized data.
		/// </summary>
		protected RFCClient(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			_RequestMessage = (IRequestMessage)info.GetValue("RequestMessage", typeof(IRequestMessage));
			_ResponseMessage = (IResponseMessage)info.GetValue("ResponseMessage", typeof(IResponseMessage));
		}
		/// <summary>
		/// Supports the serialization infrastructure.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("RequestMessage", _RequestMessage, typeof(IRequestMessage));
			info.AddValue("ResponseMessage", _ResponseMessage, typeof(IResponseMessage));
		}

		/// <summary>
		/// Gets or sets a request message that was sent.
		/// </summary>
		protected IRequestMessage RequestMessage
		{
			get
			{
				return _RequestMessage;
			}
			set
			{
				_RequestMessage = value;
			}
		}
		/// <summary>
		/// Gets or sets a response message that was received.
		/// </summary>
		protected IResponseMessage ResponseMessage
		{
			get
			{
				return _ResponseMessage;
			}
			set
			{
				_ResponseMessage = value;
			}
		}
		/// <summary>
		/// Sends a RFC format request.
		/// </summary>
		/// <param name="request">RFC format request.</param>
		/// <param name="callback">Sending status notifying callback.</param>
		public virtual void SendRequest(IRequestMessage request, DataTransferCallback callback)
		{
			// Kept before sending so that a later ReceiveResponse can pair the reply with this
			// request, even if sending throws.
			this._RequestMessage = request;
			byte[] data = this._RequestMessage.MessageSource;
			// With a callback the overridable Send is used to report progress; without one the
			// base method is called directly.
			if(callback != null) {
				this.Send(data, callback);
			}else {
				base.Send(data);
			}
		}
		/// <summary>
		/// Sends a RFC format request.
		/// </summary>
		/// <param name="request">RFC format request.</param>
		public void SendRequest(IRequestMessage request)
		{
			this.SendRequest(request, null);
		}
		/// <summary>
		/// Receives a RFC format response.
		/// </summary>
		/// <param name="callback">receiving status notifying callback.</param>
		public virtual IResponseMessage ReceiveResponse(DataTransferCallback callback)
		{
			byte[] data = null;
			if(callback != null) {
				data = this.Receive(callback);
			}else {
				data = base.Receive();
			}
			// A response is built only when a request was sent before and some data arrived;
			// otherwise null is returned even though data may have been read. An empty receive
			// therefore never replaces the last response.
			if(this._RequestMessage != null && data.Length > 0) {
				IRequestMessage request = this._RequestMessage;
				// The request decides the response type, so each request kind parses its own reply
				// format.
				this._ResponseMessage = request.CreateResponse();
				// LastRequest is set before MessageSource so that parsing the data can already see
				// which request it answers.
				this._ResponseMessage.LastRequest = this._RequestMessage;
				this._ResponseMessage.MessageSource = data;
				return this._ResponseMessage;
			}
			return null;
		}
		/// <summary>
		/// Receives a RFC format response.
		/// </summary>
		public IResponseMessage ReceiveResponse()
		{
			return this.ReceiveResponse(null);
		}
		/// <summary>
		/// Sends a RFC format request and receives a RFC format response.
		/// </summary>
		/// <param name="request">RFC format request.</param>
		/// <returns>RFC format response</returns>
		public virtual IResponseMessage SendReceive(IRequestMessage request)
		{
			// The request is sent first; the reply is read with no callback and may be null as
			// described in ReceiveResponse.
			this.SendRequest(request);
			return this.ReceiveResponse();
		}
	}
}
