/*
 * Holds a comma-separated address list as RFCAddress items kept in the inherited List. Setting
 * AddressListSource or BodySource throws away the old items, splits the bytes at top-level commas
 * and parses each piece into a new address from CreateAddress. Reading joins each item's
 * AddressSource back together with a comma and folding whitespace. The typed Add, Insert and
 * indexer members sit beside the untyped IList members from the base.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;
using System.Text;

using Garvalia;

namespace Garvalia.Net.RFC.Entities
{
	[Serializable]
	public class RFCAddressList : RFCListEntity
	{
		////////////////////////
		#region === 생성,초기화 ===
		public RFCAddressList() : this( Encoding.ASCII )
		{
		}

		#region === 약식초기화(IList의 함수 구현 ===

		public RFCAddressList( Encoding encoding ) : base( encoding )
		{
		}

		public RFCAddressList( RFCAddressList prototype ) : base( prototype )
		{
		}

		#endregion ===end 약식초기화(IList의 함수 구현 ===
		
		#region === Serialize/Deserialize ===
		/// <summary>
		/// There are no fields of its own; the items are stored by the base under its List key.
		/// </summary>
		protected RFCAddressList( SerializationInfo info,
								StreamingContext context )
								: base( info, context )
		{
		}
	
		public override void GetObjectData( SerializationInfo info,
										StreamingContext context )
		{
			base.GetObjectData( info, context );
		}
		#endregion ===end Serialize/Deserialize ===
		#endregion === end 생성,초기화 ===

		////////////////////////
		#region === 프로퍼티,속성 ===
		public RFCAddress this[ int index ]
		{
			// Returns null when the stored item is not an RFCAddress, which can happen if it was
			// added through the untyped IList interface.
			get
			{
				return List[ index ] as RFCAddress;
			}

			set
			{
				List[ index ] = value as RFCAddress;
			}
		}

		/// <summary>
		/// Only checks that the list has at least one item; the items themselves are not checked.
		/// </summary>
		public bool IsInitialized()
		{
			return this.Count > 0;
		}

		// 별칭 BodySource
		public byte[] AddressListSource
		{
			get
			{
				return ToBodySource();
			}
			set
			{
				FromBodySource( value );
			}
		}


		/// <summary>
		/// For items "a@x" and "b@y" the result is "a@x", a comma, the folding whitespace bytes,
		/// then "b@y". No separator follows the last item, and an empty list gives an empty array.
		/// </summary>
		protected override byte[] ToBodySource()
		{
			using( ByteBuffer buffer  = new ByteBuffer() )
			{
				for( int i = 0 ; i < (this as IList).Count ; i++ )
				{
					RFCAddress address = this[ i ];
					buffer.Write( address.AddressSource );
					if( i != (this as IList).Count - 1 )
					{
						buffer.Write( new byte[] { Ascii.Comma } );
						buffer.Write( RFCAscii.FoldingWhiteSpace );
					}
				}
				return buffer.ReadAll();
			}
		}

		/// <summary>
		/// Parsed items replace what was in the list before.
		/// </summary>
		protected override void FromBodySource( byte[] source )
		{
			// Clearing first means a null or empty source leaves an empty list rather than the old
			// items.
			List.Clear();
			if( source != null && source.Length > 0 )
			{
				using( ByteBuffer buffer = new RFCByteBuffer( source ) )
				{
					// Commas between a colon and a semicolon are skipped, so a group's member list
					// stays one item, and so are commas inside a quoted string.
					buffer.AddFindSkip( new ByteBuffer.Skip(
															Ascii.Colon,
															Ascii.SemiColon ) );
					buffer.AddFindSkip( new ByteBuffer.Skip( Ascii.DoubleQuote, Ascii.DoubleQuote ) );
					ByteArrayCollection list = buffer.Split( new byte[] { Ascii.Comma } );
					foreach( byte[] addrSource in list )
					{
						using( ByteBuffer addrBuffer = new RFCByteBuffer(
														addrSource ) )
						{
							// ToBodySource writes folding whitespace after each comma, and that
							// whitespace ends up at the start of the next piece; each piece is
							// left-trimmed so it is not handed to the address.
							addrBuffer.LTrim();
							RFCAddress addr = CreateAddress();
							addr.AddressSource = addrBuffer.ReadAll();
							this.Add( addr );
						}
					}
				}
			}
		}

		/// <summary>
		/// Like RFCAddress's factories, this passes on Encoding and MaxLineLength; override it to
		/// build a subclass of RFCAddress.
		/// </summary>
		protected virtual RFCAddress CreateAddress()
		{
			RFCAddress addr = new RFCAddress( this.Encoding );
			addr.MaxLineLength = this.MaxLineLength;
			return addr;
		}
		#endregion === end 프로퍼티,속성 ===

	
	
		////////////////////////
		#region === 재정의용 함수(IList의 구현체) ===
		public int Add( RFCAddress value )
		{
			// The typed wrappers forward straight to List and check nothing, so null or duplicate
			// addresses are accepted.
			return List.Add( value );
		}

		public int IndexOf( RFCAddress value )
		{
			return List.IndexOf( value );
		}

		public void Insert( int index, RFCAddress value )
		{
			List.Insert( index, value ); 
		}

		public void Remove( RFCAddress value )
		{
			List.Remove( value );
		}

		public bool Contains( RFCAddress value )
		{
			return List.Contains( value );
		}
		#endregion === end 재정의용 함수 ===

	}
}
