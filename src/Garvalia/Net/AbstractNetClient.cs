using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
using System.Runtime.Serialization;
using Garvalia;
using Garvalia.Operations;
using Garvalia.Net;

namespace Garvalia.Net
{
	/// <summary>
	/// <summary lang="en">Net operation</summary>
	/// <summary lang="ja">通信オペレーション</summary>
	/// <remarks>
	/// <summary lang="en">Net operation</summary>
	/// <summary lang="ja">通信オペレーション</summary>
	/// </remarks>
	[Serializable()]
	[AsCustomOperation()]
	public abstract class AbstractNetClient : ObjectBase, INetClient, IDisposable
	{
		/// <summary>
		/// <summary lang="en">Socket object</summary>
		/// <summary lang="ja">Socket object</summary>
		/// </summary>
		private Socket _Socket = null;
		/// <summary>
		/// <summary lang="en">Collection of synchronous blocks</summary>
		/// <summary lang="ja">Collection of synchronous blocks</summary>
		/// </summary>
		private Hashtable _WaitHandles = new Hashtable();

		/// <summary>
		/// <summary lang="en">Constructor</summary>
		/// <summary lang="ja">Constructor</summary>
		/// <remarks>
		/// <summary lang="en">Constructor</summary>
		/// <summary lang="ja">Constructor</summary>
		/// </remarks>
		protected AbstractNetClient() : base()
		{
			InitWaitHandles();
		}

		/// <summary>
		/// <summary lang="en">Constructor</summary>
		/// <summary lang="ja">Constructor</summary>
		/// <remarks>
		/// <summary lang="en">Constructor</summary>
		/// <summary lang="ja">Constructor</summary>
		/// </remarks>
		protected AbstractNetClient(string host, int port) : this() 
		{
			Host = host;
			Port = port;
		}

		/// <summary>
		/// <summary lang="en">De-serialization constructor</summary>
		/// <summary lang="ja">De-serialization constructor</summary>
		/// <remarks>
		/// <summary lang="en">De-serialization constructor</summary>
		/// <summary lang="ja">De-serialization constructor</summary>
		/// <param name="info">Serialized information of serialization and de-serialization objects</param>
		/// <param name="context">Responsible for serialization and de-serialization contexts</param>
		/// </remarks>
		protected AbstractNetClient(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			InitWaitHandles();
		}

		/// <summary>
		/// <summary lang="en">Serialized action</summary>
		/// <summary lang="ja">Serialized action</summary>
		/// <remarks>
		/// <summary lang="en">Serialized action</summary>
		/// <summary lang="ja">Serialized action</summary>
		/// <param name="info">Serialized information of serialization and de-serialization objects</param>
		/// <param name="context">Responsible for serialization and de-serialization contexts</param>
		/// </remarks>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

        /// <summary>
        /// <summary lang="en">Initial value of default property</summary>
        /// <summary lang="ja">Initial value of default property</summary>
        /// <remarks>
        /// <summary lang="en">Initial value of default property</summary>
        /// <summary lang="ja">Initial value of default property</summary>
        /// </remarks>
        protected override void InitEntries()
        {
			// Set default value。
			SetProperty("ReceivedData", new ByteBuffer());
			// Timeouts are in milliseconds; buffers are in bytes.
			SetProperty("SendData", new ByteBuffer());
			SetProperty("ReceiveBufferSize", 10000);
			SetProperty("SendBufferSize", 10000);
			SetProperty("ReceiveTimeout", 10000);
			SetProperty("SendTimeout", 10000);
			SetProperty("Host", null);
			// Port 0 is a placeholder; Connect needs a real port set together with Host.
			SetProperty("Port", 0);
			SetProperty("LocalPort", 0);
		}

		/// <summary>
		/// <summary lang="en">Initialization to synchronous blocks</summary>
		/// <summary lang="ja">Initialization to synchronous blocks</summary>
		/// <remarks>
		/// <summary lang="en">Initialization to synchronous blocks</summary>
		/// <summary lang="ja">Initialization to synchronous blocks</summary>
		/// </remarks>
		private void InitWaitHandles()
		{
			// Adding the same key twice throws, so this runs exactly once per instance, from the
			// default constructor or the deserialization constructor.
			_WaitHandles.Add(ClientAction.Connect, new ManualResetEvent(false));
			_WaitHandles.Add(ClientAction.Send, new ManualResetEvent(false));
			_WaitHandles.Add(ClientAction.Receive, new ManualResetEvent(false));
			_WaitHandles.Add(ClientAction.Accept, new ManualResetEvent(false));
		}

		/// <summary>
		/// <summary lang="en">Operation on synchronous block</summary>
		/// <summary lang="ja">Operation on synchronous block</summary>
		/// <remarks>
		/// <summary lang="en">Operation on synchronous block</summary>
		/// <summary lang="ja">Operation on synchronous block</summary>
		/// <param name="action">Communication operation</param>
		/// <param name="state">Synchronized action mode</param>
		/// </remarks>
		protected void AsyncTransferHandle(ClientAction action, AsyncWaitMode state)
		{
			try
			{
				// The handle is looked up by action, so each kind of operation has its own event.
				// Connect, Send, Receive and Accept on one instance do not wake each other.
				ManualResetEvent handle = (ManualResetEvent)_WaitHandles[action];
				switch(state)
				{
					case AsyncWaitMode.Reset:
						handle.Reset();
						break;

					case AsyncWaitMode.Set:
						handle.Set();
						break;

					case AsyncWaitMode.Wait:
						handle.WaitOne();
						break;
				}
			}
			catch(Exception e) {
				// Any failure, including an action with no registered handle, is wrapped in a
				// NetException.
				throw new NetException(StringProvider.GetString("4040110002"), e);
			}
		}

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
        public virtual bool Connect()
		{
			// Create endpoint of target machine。
			IPEndPoint hostEndPoint = null;
			try
			{
				hostEndPoint = new IPEndPoint(GetHostIPAddress(), Port);
			}
			catch(SocketException ex) {
				throw new NetException(StringProvider.GetString("4040110003"), ex);
			}

			// Establish socket connection。
			try
			{
				// Any previous socket is shut down first so the field never points at two open
				// sockets at once.
				Close();
				_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				// Set socket option to set. Rest time
				_Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, this.ReceiveTimeout);
				_Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, this.SendTimeout);
				// Hand over processing immediately at non-blocking interval
				Socket.Blocking = false;
			}
			catch(SocketException e) {
				throw new NetException(StringProvider.GetString("4040110004"), e);
			}

			// WAIT until the connection process is completed
			try
			{
				// The handle is reset before the asynchronous call starts. If it were reset
				// afterwards, a completion that arrived early could be erased and the Wait below
				// would block forever.
				AsyncTransferHandle(ClientAction.Connect, AsyncWaitMode.Reset);
				TransferContext context = new TransferContext();
				context.Socket = Socket;
				context.AsyncWaitHandle = new AsyncWaitCallback(AsyncTransferHandle);
				context.AsyncHandle = new AsyncCallback(ConnectCallback);
				// Set up asynchronous socket
				Socket.BeginConnect(hostEndPoint, context.AsyncHandle, context);
				// This blocks with no time limit. Only ConnectCallback setting the handle, on
				// success or on failure, releases it.
				AsyncTransferHandle(ClientAction.Connect, AsyncWaitMode.Wait);
				// Connected is read after the wait rather than assumed. A failed EndConnect still
				// sets the handle, so the result here can be false.
				return _Socket.Connected;
			}
			catch(SocketException e) {
				if (_Socket != null) {
					_Socket.Close();
					_Socket = null;
				}
				throw new NetException(StringProvider.GetString("4040110005"), e);
			}
		}

        /// <summary>
        /// <summary lang="en">Perform close processing</summary>
        /// <summary lang="ja">Perform close processing</summary>
        /// <remarks>
        /// <summary lang="en">Perform close processing</summary>
        /// <summary lang="ja">Perform close processing</summary>
        /// </remarks>
        public virtual void Close()
		{
			try
			{
				if (_Socket != null)
				{
					// Shutdown is only attempted on a connected socket. A listening or unconnected
					// socket would make Shutdown throw.
					if (_Socket.Connected)	_Socket.Shutdown(SocketShutdown.Both);
					_Socket.Close();
				}
			}
			catch(Exception e) {
				throw new NetException(StringProvider.GetString("4040110008"), e);
			}
		}

        /// <summary>
        /// <summary lang="en">Get local IP</summary>
        /// <summary lang="ja">Get local IP</summary>
        /// <remarks>
        /// <summary lang="en">Get local IP</summary>
        /// <summary lang="ja">Get local IP</summary>
        /// </remarks>
        /// <returns>
        /// <summary lang="en">Local machine IP</summary>
        /// <summary lang="ja">Local machine IP</summary>
        /// </returns>
        public IPAddress GetLocalIPAddress()
		{
			String hostName = Dns.GetHostName();
			return Dns.Resolve(hostName).AddressList[0];
		}

        /// <summary>
        /// <summary lang="en">Get result IP</summary>
        /// <summary lang="ja">Get result IP</summary>
        /// <remarks>
        /// <summary lang="en">Get result IP</summary>
        /// <summary lang="ja">Get result IP</summary>
        /// </remarks>
        /// <returns>
        /// <summary lang="en">Result IP</summary>
        /// <summary lang="ja">Result IP</summary>
        /// </returns>
        public IPAddress GetHostIPAddress()
		{
			try
			{
				if (this.Host != null && this.Host.Length > 0) {
					// The first resolved address is used. A host with no addresses makes the
					// indexer throw, which is reported as a NetException.
					return Dns.Resolve(this.Host).AddressList[0];					
				}
				else
				{
					// A null or empty host is rejected before any DNS lookup.
					throw new NetException(StringProvider.GetString("4040110034"));
				}
			}
			catch(NetException ex) {throw ex;}
			catch(Exception e) {
				throw new NetException(StringProvider.GetString("4040110003"), e);
			}
		}

        /// <summary>
        /// <summary lang="en">Execute connection wait</summary>
        /// <summary lang="ja">Execute connection wait</summary>
        /// <remarks>
        /// <summary lang="en">Execute connection wait</summary>
        /// <summary lang="ja">Execute connection wait</summary>
        /// </remarks>
        public void Listen() {
			IPEndPoint hostEndPoint = null;
			try
			{
				// Binds to the first address resolved for the local host name. Port 0 lets the
				// system choose a free port, and LocalPort then reports the chosen one to the peer
				// that will connect.
				hostEndPoint = new IPEndPoint(GetLocalIPAddress(), 0); //port number 0 random
				Close();
				_Socket = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				Socket.Bind(hostEndPoint);
				// The backlog of 1 matches Accept, which takes a single connection.
				Socket.Listen(1);
				LocalPort = ((IPEndPoint)_Socket.LocalEndPoint).Port;
			}
			catch(Exception e) {
				throw new NetException(StringProvider.GetString("4040110033"), e);
			}
		}

        /// <summary>
        /// <summary lang="en">Execute connection authentication</summary>
        /// <summary lang="ja">Execute connection authentication</summary>
        /// <remarks>
        /// <summary lang="en">Execute connection authentication</summary>
        /// <summary lang="ja">Execute connection authentication</summary>
        /// </remarks>
        public void Accept() {
			try {				
				AsyncTransferHandle(ClientAction.Accept, AsyncWaitMode.Reset);
				TransferContext context = new TransferContext();
				context.Socket = Socket;
				context.AsyncWaitHandle = new AsyncWaitCallback(AsyncTransferHandle);
				context.AsyncHandle = new AsyncCallback(AcceptCallback);
				_Socket.BeginAccept(context.AsyncHandle, context);
				AsyncTransferHandle(ClientAction.Accept, AsyncWaitMode.Wait);
				// The listening socket is closed and replaced by the accepted one, so after Accept
				// this instance talks to the peer and can no longer accept further connections.
				Socket acceptSocket = (Socket)context.GetData("AcceptSocket");
				Close();
				this._Socket = acceptSocket;
			}
			catch(Exception e) {
				// The handle is set on failure so that no later wait on Accept stays blocked.
				AsyncTransferHandle(ClientAction.Accept, AsyncWaitMode.Set);
				throw new NetException(StringProvider.GetString("4040110032"), e);
			}
		}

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
        /// <param name="checkCompleteCallback">
        /// <summary lang="en">Continuation check callback method</summary>
        /// <summary lang="ja">Continuation check callback method</summary>
        /// </param>
        public virtual void Send(byte[] data, DataTransferCallback checkCompleteCallback)
		{
			try
			{
				// SendData is replaced before the callback check, so even a rejected call discards
				// the previous send buffer.
				this.SendData = new ByteBuffer(data);
				if (checkCompleteCallback == null) {
					throw new ArgumentException(StringProvider.GetString("4040110026"), "checkCompleteCallback");
				}

				// WAIT until the transmission is completed
				AsyncTransferHandle(ClientAction.Send, AsyncWaitMode.Reset);
				// The first chunk is read here; SendCallback reads the rest from the same buffer.
				byte[] transferData = this.SendData.Read(this.SendBufferSize);
				TransferContext context = new TransferContext();
				context.Socket = Socket;
				context.AsyncHandle = new AsyncCallback(SendCallback);
				context.AsyncWaitHandle = new AsyncWaitCallback(AsyncTransferHandle);
				context.CheckCompleteHandle = checkCompleteCallback;
				context.Buffer = transferData;
				context.TransferData = this.SendData;
				context.BufferSize = this.SendBufferSize;
				Socket.BeginSend(transferData, 0, transferData.Length, SocketFlags.None, context.AsyncHandle, context);
				context.AsyncWaitHandle(ClientAction.Send, AsyncWaitMode.Wait);
				// A failure on the callback thread is handed back here.
				if (context.GetData("Error") != null) throw (Exception)context.GetData("Error");
			}
			catch(Exception e) {
				AsyncTransferHandle(ClientAction.Send, AsyncWaitMode.Set);
				throw new NetException(StringProvider.GetString("4040110009"), e);
			}
		}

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
        public void Send(byte[] data)
		{
			Send(data, new DataTransferCallback(OnCheckSendComplete));
		}

        /// <summary>
        /// <summary lang="en">Data receive</summary>
        /// <summary lang="ja">データ受信</summary>
        /// <remarks>
        /// <summary lang="en">Data receive</summary>
        /// <summary lang="ja">データ受信</summary>
        /// </remarks>
        /// <returns>
        /// <summary lang="en">Received data</summary>
        /// <summary lang="ja">受信データ</summary>
        /// </returns>
        public virtual byte[] Receive(DataTransferCallback checkCompleteCallback)
		{
			try
			{
				if (checkCompleteCallback == null) {
					throw new ArgumentException(StringProvider.GetString("4040110028"), "checkCompleteCallback");
				}

				// WAIT until the reception process is completed
				this.ReceivedData.Reset();
				AsyncTransferHandle(ClientAction.Receive, AsyncWaitMode.Reset);
				byte[] transferData = new byte[ReceiveBufferSize];
				TransferContext context = new TransferContext();
				context.Socket = Socket;
				context.AsyncHandle = new AsyncCallback(ReceiveCallback);
				context.AsyncWaitHandle = new AsyncWaitCallback(AsyncTransferHandle);
				context.CheckCompleteHandle = checkCompleteCallback;
				context.Buffer = transferData;
				context.TransferData = this.ReceivedData;
				context.BufferSize = ReceiveBufferSize;
				context.SetData("Delay", 0);
				Socket.BeginReceive(transferData, 0, transferData.Length, SocketFlags.None, context.AsyncHandle, context);
				// Gives up when ReceiveTimeout passes with no data arriving, as the socket option
				// does for a blocking read; the socket is closed so that the pending read ends.
				int received = 0;
				while (!((ManualResetEvent)_WaitHandles[ClientAction.Receive]).WaitOne(ReceiveTimeout > 0 ? ReceiveTimeout : Timeout.Infinite))
				{
					if (context.TransferedBytes == received)
					{
						_Socket.Close();
						throw new TimeoutException();
					}
					received = context.TransferedBytes;
				}
				// A failure on the callback thread is handed back here.
				if (context.GetData("Error") != null) throw (Exception)context.GetData("Error");
				ByteBuffer buffer = context.TransferData;
				try
				{
					return buffer.ReadAll();
				}
				finally
				{
					// The buffer is disposed after ReadAll; the next Receive's Reset gives it a new
					// array.
					buffer.Dispose();
				}
			}
			catch {
				AsyncTransferHandle(ClientAction.Receive, AsyncWaitMode.Set);
				// The cause is not attached, so this exception carries only the localized message.
				throw new NetException(StringProvider.GetString("4040110013"));
			}
		}

        /// <summary>
        /// <summary lang="en">Data receive</summary>
        /// <summary lang="ja">Data receive</summary>
        /// <remarks>
        /// <summary lang="en">Data receive</summary>
        /// <summary lang="ja">Data receive</summary>
        /// </remarks>
        /// <returns>
        /// <summary lang="en">Received data</summary>
        /// <summary lang="ja">Received data</summary>
        /// </returns>
        public byte[] Receive()
		{
			return Receive(new DataTransferCallback(OnCheckReceiveComplete));
		}

		public Socket Socket
		{
			get{return _Socket;}
		}

		protected ByteBuffer SendData
		{
			get{return (ByteBuffer)GetProperty("SendData");}
			set{SetProperty("SendData", value);}
		}

		protected ByteBuffer ReceivedData
		{
			get{return (ByteBuffer)GetProperty("ReceivedData");}
			set{SetProperty("ReceivedData", value);}
		}

        public string Host
        {
            get{return (string)GetProperty("Host");}
            set{SetProperty("Host", value);}
        }

        public int Port
        {
            get{return (int)GetProperty("Port");}
            set{SetProperty("Port", value);}
        }

        public int LocalPort
        {
            get{return (int)GetProperty("LocalPort");}
            set{SetProperty("LocalPort", value);}
        }

        public int ReceiveTimeout
        {
            get{return (int)GetProperty("ReceiveTimeout");}
            set{SetProperty("ReceiveTimeout", value);}
        }

        public int SendTimeout
        {
            get{return (int)GetProperty("SendTimeout");}
            set{SetProperty("SendTimeout", value);}
        }

        public int ReceiveBufferSize
        {
            get{return (int)GetProperty("ReceiveBufferSize");}
            set{SetProperty("ReceiveBufferSize", value);}
        }

        public int SendBufferSize
        {
            get{return (int)GetProperty("SendBufferSize");}
            set{SetProperty("SendBufferSize", value);}
        }

		private static void ConnectCallback(IAsyncResult result)
		{            
			TransferContext context = result.AsyncState as TransferContext;
            if (context != null)
			{
				try
				{
					context.Socket.EndConnect(result);
					context.AsyncWaitHandle(ClientAction.Connect, AsyncWaitMode.Set);
				}
				catch (Exception)
				{
					// The socket is closed and the thread blocked in Connect woken, which then
					// returns false. Nothing is thrown on the callback thread, where no caller
					// could catch it.
					context.Socket.Close();
					context.AsyncWaitHandle(ClientAction.Connect, AsyncWaitMode.Set);
				}
			}
		}

		/// <summary>
		/// <summary lang="en">Callback function at the time of transmission</summary>
		/// <summary lang="ja">Callback function at the time of transmission</summary>
		/// <remarks>
		/// <summary lang="en">Callback function at the time of transmission</summary>
		/// <summary lang="ja">Callback function at the time of transmission</summary>
		/// </remarks>
		/// <param name="result">
		/// <summary lang="en">Asynchronous data</summary>
		/// <summary lang="ja">Asynchronous data</summary>
		/// </param>
		private static void SendCallback(IAsyncResult result)
		{
            TransferContext context = result.AsyncState as TransferContext;

            if (context != null)
			{
				try
				{
					int sentBytes = context.Socket.EndSend(result);
					context.TransferedBytes += sentBytes;
                    // Only the bytes of this completed chunk are passed to the check. The check
                    // must compare TransferedBytes with the total length to decide completion, as
                    // OnCheckSendComplete does.
                    if (context.CheckCompleteHandle(context.TransferData.Extract(0, sentBytes), context))
					{
						// SendData is reset only after the check reports completion; on an error
						// it keeps its contents until the next Send replaces it.
						context.TransferData.Reset();
						context.AsyncWaitHandle(ClientAction.Send, AsyncWaitMode.Set);
					}
					else
					{
						// Read advances through SendData, so each continuation sends the next
						// slice of at most BufferSize bytes. For example, 25000 bytes with the
						// default size 10000 go out as 10000, 10000 and 5000.
						byte[] transferData = context.TransferData.Read(context.BufferSize);
						context.Socket.BeginSend(transferData, 0, transferData.Length, SocketFlags.None, context.AsyncHandle, result.AsyncState);
					}
				}
				catch(Exception e) {
					// Send throws the error once woken.
					context.SetData("Error", new NetException(StringProvider.GetString("4040110011"), e));
					context.Socket.Close();
					context.AsyncWaitHandle(ClientAction.Send, AsyncWaitMode.Set);
				}
			}
			else 
			{
				throw new ArgumentException(StringProvider.GetString("4040110020"), "result");
			}
		}

		/// <summary>
		/// <summary lang="en">Callback function at the time of reception</summary>
		/// <summary lang="ja">Callback function at the time of reception</summary>
		/// <remarks>
		/// <summary lang="en">Callback function at the time of reception</summary>
		/// <summary lang="ja">Callback function at the time of reception</summary>
		/// </remarks>
		/// <param name="result">
		/// <summary lang="en">Asynchronous data</summary>
		/// <summary lang="ja">Asynchronous data</summary>
		/// </param>
		private static void ReceiveCallback(IAsyncResult result)
		{
			TransferContext context = result.AsyncState as TransferContext;
			if (context != null) 
			{
				try
				{
					int receivedBytes = context.Socket.EndReceive(result);
					// TransferedBytes is still zero only on the first callback, so the delay is
					// written once per Receive call.
					if (context.TransferedBytes == 0)
					{
						// Records the time in milliseconds from context creation to the first
						// completed read, so a wait of 1.25 s stores 1250.
						int delay = (int)new TimeSpan(DateTime.Now.Ticks - context.Created.Ticks).TotalMilliseconds;
						context.SetData("Delay", delay);
					}
					context.TransferedBytes += receivedBytes;
					context.TransferData.Write(context.Buffer, 0, receivedBytes);
					// The whole accumulated buffer, not just this chunk, goes to the completion
					// check, so a custom callback can look for a terminator that spans two reads.
					byte[] receiveData = context.TransferData.Extract(0, context.TransferData.Length);
					// A zero-byte read means the peer closed the connection; receiving stops even
					// if the check says more is expected, otherwise BeginReceive would be reissued
					// on a closed stream.
					if (context.CheckCompleteHandle(receiveData, context) || receivedBytes == 0)
					{
						context.AsyncWaitHandle(ClientAction.Receive, AsyncWaitMode.Set);
					}
					else
					{
						context.Socket.BeginReceive(context.Buffer, 0, context.Buffer.Length, SocketFlags.None, context.AsyncHandle, result.AsyncState);
					}
				}
				catch(Exception e) {
					// Receive throws the error once woken.
					context.SetData("Error", e);
					context.Socket.Close();
					context.AsyncWaitHandle(ClientAction.Receive, AsyncWaitMode.Set);
				}
			}
			else
			{
				throw new ArgumentException(StringProvider.GetString("4040110021"), "result");
			}
		}


		private static void AcceptCallback(IAsyncResult result) 
		{
			TransferContext context = result.AsyncState as TransferContext;
			if (context != null)
			{
				try
				{
					Socket acceptSocket = context.Socket.EndAccept(result);
					// A null accepted socket leaves the handle unset, and Accept keeps waiting.
					if(acceptSocket != null){
						context.SetData("AcceptSocket", acceptSocket);
						context.AsyncWaitHandle(ClientAction.Accept, AsyncWaitMode.Set);
					}
				}
				catch (Exception e) {
					context.AsyncWaitHandle(ClientAction.Accept, AsyncWaitMode.Set);
					throw new NetException(StringProvider.GetString("4040110031"), e);
				}
			}
		}


		/// <summary>
		/// <summary lang="en">Callback method for transmission confirmation</summary>
		/// <summary lang="ja">Callback method for transmission confirmation</summary>
		/// <remarks>
		/// <summary lang="en">Callback method for transmission confirmation</summary>
		/// <summary lang="ja">Callback method for transmission confirmation</summary>
		/// </remarks>
		/// <param name="buffer">
		/// <summary lang="en">Transfer data</summary>
		/// <summary lang="ja">Transfer data</summary>
		/// </param>
		/// <param name="state">
		/// <summary lang="en">Transfer status</summary>
		/// <summary lang="ja">Transfer status</summary>
		/// </param>
		/// <returns>
		/// <summary lang="en">Completion flag</summary>
		/// <summary lang="ja">Completion flag</summary>
		/// </returns>
		protected virtual bool OnCheckSendComplete(byte[] buffer, object state) {
			try {
				if (buffer == null) {
					throw new ArgumentException(StringProvider.GetString("4040110030"), "buffer");
				}
				TransferContext context = state as TransferContext;
				if (context != null) {
					// Completion is true once the total bytes sent equal the length of the whole
					// send buffer.
					if (context.TransferData.Length == context.TransferedBytes) {
						return true;
					}
					return false;
				} else {
					throw new ArgumentException(StringProvider.GetString("4040110020"), "state");
				}
			}
			catch(Exception e) {
				throw new NetException(StringProvider.GetString("4040110022"), e);
			}
		}

		/// <summary>
		/// <summary lang="en">Reception confirmation callback method</summary>
		/// <summary lang="ja">Reception confirmation callback method</summary>
		/// <remarks>
		/// <summary lang="en">Reception confirmation callback method</summary>
		/// <summary lang="ja">Reception confirmation callback method</summary>
		/// </remarks>
		/// <param name="buffer">
		/// <summary lang="en">Received data</summary>
		/// <summary lang="ja">Received data</summary>
		/// </param>
		/// <param name="state">
		/// <summary lang="en">Reception status</summary>
		/// <summary lang="ja">Reception status</summary>
		/// </param>
		/// <returns>
		/// <summary lang="en">Completion flag</summary>
		/// <summary lang="ja">Completion flag</summary>
		/// </returns>
		protected virtual bool OnCheckReceiveComplete(byte[] buffer, object state)
		{
			if (buffer == null)
				throw new ArgumentException(StringProvider.GetString("4040110031"), "buffer");

			TransferContext context = state as TransferContext;
			bool result = false;
			if(context != null){
				try{
					// Reception counts as complete when no further bytes are already waiting in
					// the socket, so a message split across network packets that arrive late may
					// be returned in parts.
					result = (context.Socket.Available <= 0);
				}
				catch(Exception e){
					throw new NetException(StringProvider.GetString("4040110023"), e);
				}
			}else{
				throw new ArgumentException(StringProvider.GetString("4040110021"), "state");
			}
			return result;
		}

		/// <summary>
		/// <summary lang="en">Release the object</summary>
		/// <summary lang="ja">Release the object</summary>
		/// <remarks>
		/// <summary lang="en">Release the object</summary>
		/// <summary lang="ja">Release the object</summary>
		/// </remarks>
		void IDisposable.Dispose() {
			ReceivedData.Dispose();
			SendData.Dispose();
			base.Dispose();
			// The socket is closed only when connected; Dispose follows for any non-null socket.
			if (_Socket != null && _Socket.Connected) {
				_Socket.Close();
			}
			if (_Socket != null) {
				_Socket.Dispose();
			}
		}
	}
}
