namespace Garvalia.Net.RFC
{
	/// <summary>
	///  <see cref="IResponseMessage"/> インターフェイスの概要説明です。
	/// </summary>
	public interface IResponseMessage : IRFCMessage
	{
		/// <summary>
		/// The request this response replies to.
		/// </summary>
		IRequestMessage LastRequest
		{
			get;
			set;
		}
	}
}
