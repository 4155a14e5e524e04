/*
 * Holds one address header value as either a group or a single mailbox, and a parse keeps only one
 * of the two. Bytes set through AddressSource or BodySource go to FromBodySource, which picks the
 * kind by looking for a colon with a semicolon somewhere after it, and builds the child through
 * CreateGroup or CreateMailBox. Reading the bytes back gives the group's source if a group is set,
 * otherwise the mailbox's, otherwise an empty array.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

using Garvalia;

namespace Garvalia.Net.RFC.Entities
{
	[Serializable]
	public class RFCAddress : RFCEntity
	{
		////////////////////////
		#region === 생성,초기화 ===

		public RFCAddress() : this( Encoding.ASCII )
		{
		}
	
		private RFCGroup	_Group		= null;
		private RFCMailBox	_MailBox	= null;


		public RFCAddress( Encoding encoding ) : base( encoding )
		{
		}

		/// <summary>
		/// The base copy assigns Body, which reaches this class's FromBodySource, so the copy
		/// builds its own Group or MailBox from the prototype's text instead of sharing the
		/// prototype's objects.
		/// </summary>
		public RFCAddress( RFCAddress prototype ) : base( prototype )
		{
		}
		
		#region === serialize/deserialize ===

		protected RFCAddress( SerializationInfo info, StreamingContext context )
							: base( info, context )   
		{
			this._Group   = (RFCGroup)info.GetValue( "Group",
									typeof( RFCGroup ) );
			this._MailBox = (RFCMailBox)info.GetValue( "MailBox",
									typeof( RFCMailBox ) );
		}

		/// <summary>
		/// This class never fills the base body field, so the content is carried by the Group and
		/// MailBox keys.
		/// </summary>
		public override void GetObjectData( SerializationInfo info,
										StreamingContext context )
		{
			base.GetObjectData( info, context );

			info.AddValue( "Group",   this._Group,
								typeof( RFCGroup ) );
			info.AddValue( "MailBox", this._MailBox, 
								typeof( RFCMailBox ) );
		}		
		#endregion === end serialize/deserialize ===
		#endregion === end 생성,초기화 ===

		////////////////////////
		#region === 프로퍼티,속성 ===

		public RFCGroup Group
		{
			get
			{
				return this._Group;
			}
			set
			{
				this._Group = value;
			}
		}

		public RFCMailBox MailBox
		{
			get
			{
				return this._MailBox;
			}
			set
			{
				this._MailBox = value;
			}
		}


		// 별칭 BodySource
		public byte[] AddressSource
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

		protected override byte[] ToBodySource()
		{
			// When both are set the group wins and the mailbox is not written.
			if( this._Group != null )
			{
				return this._Group.GroupSource;
			}
			if( this._MailBox != null )
			{
				return this._MailBox.MailBoxSource;
			}
			return new Byte[ 0 ];
		}

		protected override void FromBodySource( byte[] source )
		{
			// A null or empty source returns without touching Group or MailBox, so the earlier
			// values stay.
			if( source != null && source.Length > 0 )
			{
				using( ByteBuffer buffer = new ByteBuffer( source ) )
				{
					// find ':'가 있으면 group이다.
					int pos = -1;
					// For example, "Team: a@x, b@y;" has a colon at index 4 and a semicolon after
					// it, so it becomes a group; "a@x" has no colon and goes straight to the
					// mailbox branch.
					if( (pos = buffer.Find( new byte[] { Ascii.Colon }, 0 )) != -1 )
					{
						// find pos로 ';'가 있으면 mailbox group이다.
						if( buffer.Find( new byte[] { Ascii.SemiColon }, pos ) != -1 )
						{
							RFCGroup group  = CreateGroup();
							group.GroupSource = source;
							this.Group = group;
							this.MailBox = null;
							return;
						}
						// A colon with no following semicolon sits in a quoted name or a domain
						// literal, so the text is read as a mailbox.
					}
					// MailBox이다.
					RFCMailBox mailBox = CreateMailBox();
					mailBox.MailBoxSource = source;
					this.MailBox          = mailBox;
					this.Group = null;
				}
			}
		}

		/// <summary>
		/// Children get this address's Encoding and MaxLineLength so they encode and fold the same
		/// way; override to return a subclass.
		/// </summary>
		public virtual RFCGroup CreateGroup()
		{
			RFCGroup group        = new RFCGroup( this.Encoding );
			group.MaxLineLength   = this.MaxLineLength;
			return group;
		}

		public virtual RFCMailBox CreateMailBox()
		{
			RFCMailBox mailBox   = new RFCMailBox( this.Encoding );
			mailBox.MaxLineLength = this.MaxLineLength;
			return mailBox;
		}

		#endregion === end 프로퍼티,속성 ===
	}
}
