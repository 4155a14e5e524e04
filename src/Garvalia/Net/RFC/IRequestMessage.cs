namespace Garvalia.Net.RFC
{
	/// <summary>
	///  <see cref="IRequestMessage"/> インターフェイスの概要説明です。
	/// </summary>
	public interface IRequestMessage : IRFCMessage
	{
		/// <summary>
		/// Builds the response message that answers this request.
		/// </summary>
		IResponseMessage CreateResponse();
	}
}
