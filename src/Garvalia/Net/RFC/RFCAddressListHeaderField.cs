using System;
using Garvalia.Net.RFC.Entities;
using System.Text;
using System.Runtime.Serialization;

namespace Garvalia.Net.RFC
{
	/// <summary>
	/// Represents RFC message header field that contains a list of mailboxes or groups.
	/// </summary>
	[Serializable]
	public class RFCAddressListHeaderField : RFCHeaderField, ISerializable
	{
		/// <summary>
		/// Null until a body parses as an address list or a list is assigned; while null the raw
		/// body from the base class is written instead.
		/// </summary>
		private RFCAddressList _AddressList = null;

		/// <summary>
		/// Initializes a new instance of the RFCAddressListHeaderField class.
		/// </summary>
		public RFCAddressListHeaderField() : base(Encoding.ASCII) {}
		/// <summary>
		/// Initializes a new instance of the RFCAddressListHeaderField class from RFCHeaderField.
		/// </summary>
		public RFCAddressListHeaderField(RFCHeaderField prototype) : base(prototype) {}
		/// <summary>
		/// Initializes a new instance of the RFCAddressListHeaderField class with serialized data.
		/// </summary>
		protected RFCAddressListHeaderField(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			_AddressList = (RFCAddressList)info.GetValue("AddressList", typeof(RFCAddressList));
		}

		/// <summary>
		/// Supports the serialization infrastructure.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("AddressList", _AddressList, typeof(RFCAddressList));
		}

		/// <summary>
		/// Returns the body of RFC message header field as byte array.
		/// </summary>
		protected override byte[] ToBodySource()
		{
			if(_AddressList != null) {
				return _AddressList.AddressListSource;
			}
			return base.ToBodySource();
		}

		/// <summary>
		/// Sets the body of RFC message header field with byte array.
		/// </summary>
		/// <param name="source">Body of RFC message header field.</param>
		protected override void FromBodySource(byte[] source)
		{
			// The address list is built from the raw bytes and kept only if it reports itself
			// initialized; otherwise the body stays with the base class unparsed, so the field
			// never loses its text.
			RFCAddressList addressList = this.CreateAddressList();
			addressList.AddressListSource = source;
			if(addressList.IsInitialized()) {
				_AddressList = addressList;
			}else {
				_AddressList = null;
				base.FromBodySource(source);
			}
		}
		/// <summary>
		/// Gets a RFCAddressList that represents a list of mailboxs or groups. 
		/// </summary>
		public RFCAddressList AddressList
		{
			get
			{
				return _AddressList;
			}
			set
			{
				_AddressList = value;
			}
		}
		/// <summary>
		/// Creates a instance of RFCAddressList.
		/// </summary>
		/// <returns>Instance of RFCAddressList.</returns>
		protected virtual RFCAddressList CreateAddressList()
		{
			// Uses the field's own encoding so parsed names and written bytes match the header's
			// encoding.
			RFCAddressList result = new RFCAddressList(this.Encoding);
			// The name, a colon and a space share the first line with the body, so the list gets
			// that much less room. For example, a limit of 76 and the name "To" leave 76 - (2 + 2)
			// = 72 bytes.
			result.MaxLineLength = this.MaxLineLength - (this.NameSource.Length + 2);
			return result;
		}
	}
}
