using System.Net.Sockets;

namespace Garvalia.Net
{
	/// <summary>
	/// <summary lang="en">Net type communication interface</summary>
	/// <summary lang="ja">Net type communication interface</summary>
	/// <remarks>
	/// <summary lang="en">Net type communication interface</summary>
	/// <summary lang="ja">Net type communication interface</summary>
	/// </remarks>
	public interface INetClient
	{
        /// <summary>
        /// <summary lang="en">Perform connection process</summary>
        /// <summary lang="ja">Perform connection process</summary>
        /// <remarks>
        /// <summary lang="en">Perform connection process</summary>
        /// <summary lang="ja">Perform connection process</summary>
        /// </remarks>
        /// <returns>
        /// <summary lang="en">Connection status</summary>
        /// <summary lang="ja">Connection status</summary>
        /// </returns>
        bool Connect();
        /// <summary>
        /// <summary lang="en">Perform close processing</summary>
        /// <summary lang="ja">Perform close processing</summary>
        /// <remarks>
        /// <summary lang="en">Perform close processing</summary>
        /// <summary lang="ja">Perform close processing</summary>
        /// </remarks>
        void Close();
        /// <summary>
        /// <summary lang="en">Execute data transfer</summary>
        /// <summary lang="ja">Execute data transfer</summary>
        /// <remarks>
        /// <summary lang="en">Execute data transfer</summary>
        /// <summary lang="ja">Execute data transfer</summary>
        /// </remarks>
        /// <param name="data">
        /// <summary lang="en">Transfer data</summary>
        /// <summary lang="ja">Transfer data</summary>
        /// </param>
        void Send(byte[] data);
		/// <summary>
		/// <summary lang="en">Data reception process</summary>
		/// <summary lang="ja">Data reception process</summary>
		/// <remarks>
		/// <summary lang="en">Data reception process</summary>
		/// <summary lang="ja">Data reception process</summary>
		/// </remarks>
		/// <returns>
		/// <summary lang="en">Receive data</summary>
		/// <summary lang="ja">Receive data</summary>
		/// </returns>
		byte[] Receive();
		/// <summary>
		/// <summary lang="en">Execute connection wait</summary>
		/// <summary lang="ja">Execute connection wait</summary>
		/// <remarks>
		/// <summary lang="en">Execute connection wait</summary>
		/// <summary lang="ja">Execute connection wait</summary>
		/// </remarks>
		void Listen();
		/// <summary>
		/// <summary lang="en">Execute connection authentication</summary>
		/// <summary lang="ja">Execute connection authentication</summary>
		/// <remarks>
		/// <summary lang="en">Execute connection authentication</summary>
		/// <summary lang="ja">Execute connection authentication</summary>
		/// </remarks>
		void Accept();

		/// <summary>
		/// <summary lang="en">Connection destination host</summary>
		/// <summary lang="ja">Connection destination host</summary>
		/// </summary>
		string Host {get;set;}
		/// <summary>
		/// <summary lang="en">Connection port</summary>
		/// <summary lang="ja">Connection port</summary>
		/// </summary>
		int Port {get;set;}
		/// <summary>
		/// <summary lang="en">Local port</summary>
		/// <summary lang="ja">Local port</summary>
		/// </summary>
		int LocalPort {get;set;}
		/// <summary>
		/// <summary lang="en">Reception time-out time</summary>
		/// <summary lang="ja">Reception time-out time</summary>
		/// </summary>
		int ReceiveTimeout {get;set;}
		/// <summary>
		/// <summary lang="en">Transmission timeout</summary>
		/// <summary lang="ja">Transmission timeout</summary>
		/// </summary>
		int SendTimeout {get;set;}
		/// <summary>
		/// <summary lang="en">Reception buffer size (byte)</summary>
		/// <summary lang="ja">Reception buffer size (byte)</summary>
		/// </summary>
		int ReceiveBufferSize {get;set;}
		/// <summary>
		/// <summary lang="en">Transmit buffer size (byte)</summary>
		/// <summary lang="ja">Transmit buffer size (byte)</summary>
		/// </summary>
		int SendBufferSize {get;set;}

		/// <summary>
		/// <summary lang="en">Socket</summary>
		/// <summary lang="ja">Socket</summary>
		/// </summary>
		Socket Socket {get;}
	}
}
