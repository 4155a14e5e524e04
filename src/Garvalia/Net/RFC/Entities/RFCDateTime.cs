using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;

using Garvalia;
using Garvalia.Transform;

namespace Garvalia.Net.RFC.Entities
{
	/// <summary>
	/// An RFC 822 / 2822 date-time, such as "Fri, 21 Nov 1997 09:55:06 -0600 (CST)".
	/// The text is kept as it was given; a text that is not a readable date leaves
	/// IsInitialized false and never throws.
	/// </summary>
	[Serializable]
	public class RFCDateTime : RFCEntity
	{
		////////////////////////
		#region === 생성,초기화 ===

		private const string MONTHS = "janfebmaraprmayjunjulaugsepoctnovdec";

		private bool     _Initialized = false;
		private DateTime _DateTime    = DateTime.MinValue;

		/// <summary>
		/// The given string becomes Body, which runs through FromBodySource and parses the date.
		/// </summary>
		public RFCDateTime(string text)
			: base(text, Encoding.ASCII)
		{
		}

		#region === Serialize/Deserialize ===

		protected RFCDateTime( SerializationInfo info,
								StreamingContext context )
								: base( info, context )
		{
			FromBodySource( base.ToBodySource() );
		}

		public override void GetObjectData(	SerializationInfo info,
										StreamingContext context )
		{
			base.GetObjectData( info, context );
		}
		#endregion === end Serialize/Deserialize ===
		#endregion === end 생성,초기화 ===

		/// <summary>
		/// The header body as it was given.
		/// </summary>
		public byte[] DateTimeSource
		{
			get
			{
				return ToBodySource();
			}
		}

		public bool IsInitialized()
		{
			return this._Initialized;
		}

		/// <summary>
		/// The date in local time; DateTime.MinValue when no date was read.
		/// </summary>
		public DateTime ToDateTime()
		{
			return this._Initialized ? this._DateTime.ToLocalTime() : DateTime.MinValue;
		}

		protected override void FromBodySource(byte[] source)
		{
			base.FromBodySource(source);
			this._Initialized = false;
			if ( source == null || source.Length == 0 )
			{
				return;
			}

			// Folds and comments such as "(JST)" are taken out by the RFC transform.
			string[] tokens;
			try
			{
				ITransform transform = new RFCTransform( RFCParseModeFlags.ParseFolding | RFCParseModeFlags.ParseComment );
				tokens = Encoding.ASCII.GetString( transform.Decode( source ) )
					.Split( new char[]{ ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries );
			}
			catch ( GarvaliaException )
			{
				return;
			}

			int n = 0;
			if ( n < tokens.Length && !char.IsDigit( tokens[n][0] ) )
			{
				n++;	// day of week
			}
			if ( tokens.Length - n < 4 )
			{
				return;
			}
			int day, year, hour, minute, second = 0;
			int month = tokens[n + 1].Length >= 3 ? MONTHS.IndexOf( tokens[n + 1].Substring( 0, 3 ).ToLower() ) : -1;
			string[] time = tokens[n + 3].Split( ':' );
			if ( !int.TryParse( tokens[n], NumberStyles.None, CultureInfo.InvariantCulture, out day )
				|| month < 0 || month % 3 != 0
				|| !int.TryParse( tokens[n + 2], NumberStyles.None, CultureInfo.InvariantCulture, out year )
				|| time.Length < 2 || time.Length > 3
				|| !int.TryParse( time[0], NumberStyles.None, CultureInfo.InvariantCulture, out hour )
				|| !int.TryParse( time[1], NumberStyles.None, CultureInfo.InvariantCulture, out minute )
				|| ( time.Length == 3 && !int.TryParse( time[2], NumberStyles.None, CultureInfo.InvariantCulture, out second ) ) )
			{
				return;
			}
			// RFC 2822 4.3: two-digit years below 50 are 20xx, three-digit years add 1900.
			if ( tokens[n + 2].Length == 2 )
			{
				year += ( year < 50 ) ? 2000 : 1900;
			}
			else if ( tokens[n + 2].Length == 3 )
			{
				year += 1900;
			}

			int offset = 0;
			if ( tokens.Length > n + 4 && !ParseZone( tokens[n + 4], out offset ) )
			{
				return;
			}
			try
			{
				this._DateTime = new DateTime( year, month / 3 + 1, day, hour, minute, second, DateTimeKind.Utc ).AddMinutes( -offset );
				this._Initialized = true;
			}
			catch ( ArgumentOutOfRangeException )
			{
			}
		}

		/// <summary>
		/// Reads a zone, +hhmm / -hhmm or a name, as minutes east of UTC.
		/// Other names, such as the military zones, count as -0000 (RFC 2822 4.3).
		/// </summary>
		private static bool ParseZone(string zone, out int offset)
		{
			offset = 0;
			if ( zone[0] == '+' || zone[0] == '-' )
			{
				int hhmm;
				if ( zone.Length != 5 || !int.TryParse( zone.Substring( 1 ), NumberStyles.None, CultureInfo.InvariantCulture, out hhmm ) )
				{
					return false;
				}
				offset = ( hhmm / 100 * 60 + hhmm % 100 ) * ( zone[0] == '-' ? -1 : 1 );
				return true;
			}
			int index = Array.IndexOf( new string[]{ "EST", "EDT", "CST", "CDT", "MST", "MDT", "PST", "PDT" }, zone.ToUpper() );
			if ( index >= 0 )
			{
				offset = ( index / 2 + 5 - index % 2 ) * -60;
			}
			return true;
		}
	}
}
