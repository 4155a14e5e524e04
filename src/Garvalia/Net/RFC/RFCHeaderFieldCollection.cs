using System;
using System.Collections;
using Garvalia.Operations;

namespace Garvalia.Net.RFC
{
	/// <summary>
	/// A collection that list RFCHeaderField objects.
	/// </summary>
	[Serializable]
	[AsCustomOperation]
	public class RFCHeaderFieldCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Returns the RFCHeaderField that has the specified name, or nothing.
		/// </summary>
		/// <param name="name">Name of RFCHeaderField.</param>
		public RFCHeaderField HasHeader(string name)
		{
			// Field names are compared without regard to case, and the first match in list order
			// wins when a name appears more than once. A null name throws.
			foreach(RFCHeaderField field in this.List) {
				// ToLower uses the current culture, so the outcome can depend on the thread's
				// culture settings.
				if(field.Name.ToLower().Equals(name.ToLower())) {
					return field;
				}
			}
			return null;
		}
		/// <summary>
		/// Gets the RFCHeaderField that has the specified name, or nothing.
		/// </summary>
		public RFCHeaderField this[string name]
		{
			get
			{
				return this.HasHeader(name);
			}
		}

		/// <summary>
		/// Gets the RFCHeaderField at the specified index.
		/// </summary>
		public RFCHeaderField this[int index]
		{
			get
			{
				// Read only; items are replaced through the base List so the OnSet check still
				// runs.
				return (RFCHeaderField)base.InnerList[index];
			}
		}

		/// <summary>
		/// Adds an RFCHeaderField with the specified value to the RFCHeaderFieldCollection.
		/// </summary>
		public int Add(RFCHeaderField value)
		{
			// Goes through List rather than InnerList so that the validation hooks run and only
			// RFCHeaderField objects can be stored.
			return base.List.Add(value);
		}
		/// <summary>
		/// Returns the index of specified RFCHeaderField. 
		/// </summary>
		public int IndexOf(RFCHeaderField value)
		{
			return base.List.IndexOf(value);
		}
		/// <summary>
		/// Inserts an RFCHeaderField with the specified value into the RFCHeaderFieldCollection at the specified index.
		/// </summary>
		public void Insert(int index, RFCHeaderField value)
		{
			base.List.Insert(index, value);
		}
		/// <summary>
		/// Removes the specified RFCHeaderField.
		/// </summary>
		public void Remove(RFCHeaderField value)
		{
			base.List.Remove(value);
		}
		/// <summary>
		/// Returns value that indicates whether RFCHeaderFieldCollection contains the specified RFCHeaderField.
		/// </summary>
		public bool Contains(RFCHeaderField value)
		{
			return base.List.Contains(value);
		}

		/// <summary>
		/// Performs additional custom processes after inserting a new element into the RFCHeaderFieldCollection instance.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert value.</param>
		/// <param name="value">The new value of the element at index.</param>
		protected override void OnInsert(int index, object value)
		{
			// Rejects anything that is not a header field, null included, with the same localized
			// message used by the other hooks.
			if(!(value is RFCHeaderField)) {
				throw new ArgumentException(StringProvider.GetString("1040820001"), "value");
			}
		}
		/// <summary>
		/// Performs additional custom processes when removing an element from the RFCHeaderFieldCollection instance.
		/// </summary>
		/// <param name="index">The zero-based index at which value can be found.</param>
		/// <param name="value">The value of the element to remove from index.</param>
		protected override void OnRemove(int index, object value)
		{
			if(!(value is RFCHeaderField)) {
				throw new ArgumentException(StringProvider.GetString("1040820001"), "value");
			}
		}
		/// <summary>
		/// Performs additional custom processes when setting a value in the RFCHeaderFieldCollection instance.
		/// </summary>
		/// <param name="index">The zero-based index at which oldValue can be found.</param>
		/// <param name="oldValue">The value to replace with newValue.</param>
		/// <param name="newValue">The new value of the element at index.</param>
		protected override void OnSet(int index, object oldValue, object newValue)
		{
			if(!(newValue is RFCHeaderField)) {
				throw new ArgumentException(StringProvider.GetString("1040820001"), "newValue");
			}
		}
		/// <summary>
		/// Performs additional custom processes when validating a value.
		/// </summary>
		/// <param name="value">The object to validate.</param>
		protected override void OnValidate(object value)
		{
			// Runs on insert, remove and set, so the single-case checks in the other hooks repeat
			// this one.
			if(!(value is RFCHeaderField)) {
				throw new ArgumentException(StringProvider.GetString("1040820001"), "value");
			}
		}
	}
}
