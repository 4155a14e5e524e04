using System;
using Garvalia.Net.RFC.Entities;
using System.Text;
using System.Runtime.Serialization;

namespace Garvalia.Net.RFC
{
	/// <summary>
	/// Represents RFC message header field that contains date and time.
	/// </summary>
	[Serializable]
	public class RFCDateTimeHeaderField : RFCHeaderField, ISerializable
	{
		/// <summary>
		/// Holds the parsed date only after FromBodySource succeeds; there is no setter, so the
		/// value changes only by parsing a body.
		/// </summary>
		private RFCDateTime _RfcDateTime = null;

		/// <summary>
		/// Initializes a new instance of the RFCDateTimeHeaderField class.
		/// </summary>
		public RFCDateTimeHeaderField(string name, string body, Encoding encoding) : base(name, body, encoding) {}
		/// <summary>
		/// Initializes a new instance of the RFCDateTimeHeaderField class from RFCHeaderField.
		/// </summary>
		public RFCDateTimeHeaderField(RFCHeaderField prototype) : base(prototype) {}
		/// <summary>
		/// Initializes a new instance of the RFCDateTimeHeaderField class with serialized data.
		/// </summary>
		protected RFCDateTimeHeaderField(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// The parsed date is not written, so it is read again from the body.
			FromBodySource(base.ToBodySource());
		}

		/// <summary>
		/// Supports the serialization infrastructure.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Only base state is saved; the parsed date is read again from the body.
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// Returns the body of RFC message header field as byte array.
		/// </summary>
		protected override byte[] ToBodySource()
		{
			if(_RfcDateTime != null) {
				return _RfcDateTime.DateTimeSource;
			}
			return base.ToBodySource();
		}

		/// <summary>
		/// Sets the body of RFC message header field with byte array.
		/// </summary>
		/// <param name="source">Body of RFC message header field.</param>
		protected override void FromBodySource(byte[] source)
		{
			// The bytes are decoded with the field's encoding before the date is parsed from text.
			RFCDateTime dateTime = new RFCDateTime(this.Encoding.GetString(source));
			// The room left after the name, colon and space, as in the address list field.
			dateTime.MaxLineLength = this.MaxLineLength - (this.NameSource.Length + 2);
			// The body is kept as raw text by the base class too, so it is serialized; a body that
			// is not a readable date leaves RFCDateTime null.
			base.FromBodySource(source);
			if(dateTime.IsInitialized()) {
				_RfcDateTime = dateTime;
			}else {
				_RfcDateTime = null;
			}
		}
		/// <summary>
		/// Gets a RFCDateTime that represents a date and time field. 
		/// </summary>
		public RFCDateTime RFCDateTime
		{
			get
			{
				return _RfcDateTime;
			}
		}
	}
}
