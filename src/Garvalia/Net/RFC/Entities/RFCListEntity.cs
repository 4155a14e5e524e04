/*
 * Base for entities that are lists of items. Every IList and ICollection member forwards to the
 * protected List, an ArrayList. All members but Count are implemented explicitly, so derived
 * classes can expose typed versions under the plain names. Serialization writes List under the
 * "List" key next to the base entity's fields.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Text;

using Garvalia;

namespace Garvalia.Net.RFC.Entities
{
	[Serializable]
	public abstract class RFCListEntity : RFCEntity, IList
	{
		////////////////////////
		#region === 생성,초기화 ===

		protected IList List = new ArrayList();

		protected RFCListEntity( Encoding encoding ) : base( encoding )
		{
		}

		public RFCListEntity( RFCListEntity prototype ) : base( prototype )
		{
		}

		protected RFCListEntity( String body, Encoding encoding ) : this( encoding )
		{
		}

		#region === Serialize/Deserialize ===

		protected RFCListEntity( SerializationInfo info,
								StreamingContext context )
								: base( info, context )
		{
			// Reading casts the value to ArrayList, the same type GetObjectData names when it
			// writes the list.
			this.List = (ArrayList)info.GetValue( "List",
								typeof( ArrayList ) );
		}

		public override void GetObjectData( SerializationInfo info,
										StreamingContext context )
		{
			base.GetObjectData( info, context );
			info.AddValue( "List", this.List,
							typeof( ArrayList ) );
		}
		#endregion === end Serialize/Deserialize ===
		#endregion === end 생성,초기화 ===

		////////////////////////
		#region === IList 구현 ===

		object IList.this[ int index ]
		{
			get
			{
				return List[ index ];
			}
			set
			{
				List[ index ] = value;
			}
		}

		/// <summary>
		/// Synchronization and copying come straight from the ArrayList; this class adds no locking
		/// of its own.
		/// </summary>
		bool ICollection.IsSynchronized
		{
			get
			{
				return (List as ICollection).IsSynchronized;
			}
		}

		object ICollection.SyncRoot
		{
			get
			{
				return (List as ICollection).SyncRoot;
			}
		}

		void ICollection.CopyTo( Array array, int index )
		{
			(List as ICollection).CopyTo( array, index );
		}

		/// <summary>
		/// Public so callers and derived classes can read the size without casting to ICollection.
		/// </summary>
		public int Count
		{
			get
			{
				return (List as ICollection).Count;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return (List as IEnumerable).GetEnumerator();
		}

		void IList.Clear()
		{
			List.Clear();
		}

		bool IList.IsFixedSize
		{
			get
			{
				return List.IsFixedSize;
			}
		}

		bool IList.IsReadOnly
		{
			get
			{
				return List.IsReadOnly;
			}
		}

		void IList.RemoveAt( int index )
		{
			List.RemoveAt( index );
		}

		/// <summary>
		/// Untyped adds accept any object, including ones that a typed indexer in a derived class,
		/// such as RFCAddressList's, reads back as null.
		/// </summary>
		int IList.Add( object value )
		{
			return List.Add( value );
		}

		int IList.IndexOf( object value )
		{
			return List.IndexOf( value );
		}

		void IList.Insert( int index, object value )
		{
			List.Insert( index, value );
		}

		void IList.Remove( object value )
		{
			List.Remove( value );
		}

		bool IList.Contains( object value )
		{
			return List.Contains( value );
		}
		#endregion === end IList 구현 ===
	}
}
