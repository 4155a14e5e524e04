using System;
using System.Runtime.Serialization;

namespace Garvalia.Net.RFC
{
	/// <summary>
	/// The exception that is thrown when a problem occurs in a RFC method.
	/// </summary>
	[Serializable]
	public class RFCException : System.Exception, ISerializable
	{
		/// <summary>
		/// Null unless one of the constructors taking an RFC number was used.
		/// </summary>
		private string _RFCNumber = null;

		/// <summary>
		/// Constructs a new instanse of RFCException.
		/// </summary>
		public RFCException() : base() {}
		/// <summary>
		/// Constructs a new instanse of RFCException with exception message.
		/// </summary>
		public RFCException(string message) : base(message) {}
		/// <summary>
		/// Constructs a new instanse of RFCException with exception message and inner exception.
		/// </summary>
		public RFCException(string message, Exception innerException) : base(message, innerException) {}
		/// <summary>
		/// Constructs a new instanse of RFCException with exception message and RFC number.
		/// </summary>
		public RFCException(string message, string RFCNumber) : base(message)
		{
			this._RFCNumber = RFCNumber;
		}
		/// <summary>
		/// Constructs a new instanse of RFCException with exception message, RFC number and inner exception.
		/// </summary>
		public RFCException(string message, string RFCNumber, Exception innerException) : base(message, innerException)
		{
			this._RFCNumber = RFCNumber;
		}
		/// <summary>
		/// Constructs a new instance of the RFCException class with serialized data.
		/// </summary>
		protected RFCException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Stored under the same key used by GetObjectData; renaming either one breaks reading
			// data that was saved earlier.
			_RFCNumber = info.GetString("RFCNumber");
		}

		/// <summary>
		/// Supports the serialization infrastructure.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			// A null number is saved as null and read back as null.
			info.AddValue("RFCNumber", _RFCNumber);
		}

		/// <summary>
		/// Gets the RFC number that is the problem is scheduled.
		/// </summary>
		public string RFCNumber
		{
			get
			{
				return _RFCNumber;
			}
		}
	}
}
