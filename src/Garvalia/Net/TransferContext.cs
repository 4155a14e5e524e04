/*
 * Holds the state of one asynchronous socket operation as named entries, so a static socket
 * callback can recover the socket, buffers, byte count and the delegates to call next.
 * AbstractNetClient builds a fresh one for each Connect, Accept, Send or Receive and passes it to
 * the Begin call.
 */
using System;
using System.Net.Sockets;

namespace Garvalia.Net
{
	/// <summary>
	/// <summary lang="en">Hold transmission information</summary>
	/// <summary lang="ja">Hold transmission information</summary>
	/// <hideinheritance/>
	/// <remarks>
	/// <summary lang="en">Hold transmission information</summary>
	/// <summary lang="ja">Hold transmission information</summary>
	/// </remarks>
	public class TransferContext : Context
	{
		/// <summary>
		/// <summary lang="en">Constructor</summary>
		/// <summary lang="ja">Constructor</summary>
		/// <remarks>
		/// <summary lang="en">Constructor</summary>
		/// <summary lang="ja">Constructor</summary>
		/// </remarks>
		public TransferContext() : base()
		{
		}

		/// <summary>
		/// TransferedBytes starts at zero, which ReceiveCallback tests to spot the first read.
		/// </summary>
		protected override void InitEntries()
		{
			// Set default value。
			SetData("TransferedBytes", 0);
			SetData("Created", DateTime.Now);
		}

		public DateTime Created {
			get{return (DateTime)GetData("Created");}
		}

		public AsyncCallback AsyncHandle {
            get { return (AsyncCallback)GetData("AsyncHandle"); }
            set{SetData("AsyncHandle", value);}
        }

		/// <summary>
		/// Stored under the key "AsyncTransferHandle", not the property name.
		/// </summary>
		public AsyncWaitCallback AsyncWaitHandle {
            get { return (AsyncWaitCallback)GetData("AsyncTransferHandle"); }
            set{SetData("AsyncTransferHandle", value);}
        }

		public DataTransferCallback CheckCompleteHandle {
            get { return (DataTransferCallback)GetData("TransferCompleteHandle"); }
            set{SetData("TransferCompleteHandle", value);}
        }

        public Socket Socket {
            get { return (Socket)GetData("Socket"); }
            set{SetData("Socket", value);}
        }

        /// <summary>
        /// Running total across chained callbacks; Receive compares it between timeouts to detect a
        /// stalled read.
        /// </summary>
        public int TransferedBytes {
            get { return (int)GetData("TransferedBytes"); }
            set{SetData("TransferedBytes", value);}
        }

        public ByteBuffer TransferData {
            get { return (ByteBuffer)GetData("TransferData"); }
            set{SetData("TransferData", value);}
        }

        /// <summary>
        /// On receive the same array is reused for every chained read.
        /// </summary>
        public byte[] Buffer {
            get { return (byte[])GetData("Buffer"); }
            set{SetData("Buffer", value);}
        }

        public int BufferSize {
            get { return (int)GetData("BufferSize"); }
            set{SetData("BufferSize", value);}
        }
	}
}
