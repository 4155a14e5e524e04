/*
 * Pop3Context keeps the client's persistent state as keyed entries held by the Context base class.
 * LastConnected is written by Pop3Client.Connect. UniqueIDList is a list cache. GetContext creates
 * one shared instance on first use, and SetContext replaces it, for example with a deserialized
 * one.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;

using Garvalia;

namespace Garvalia.Net.Pop3
{
#region Pop3Context
	[Serializable()]
	public class Pop3Context : Context
	{
		/// <summary>
		/// This one instance is shared by every caller of GetContext.
		/// </summary>
		private static Pop3Context _Me = null;

		public DateTime LastConnected
		{
			get{ return (DateTime)GetData("LastConnected"); }
			set{ SetData("LastConnected", value); }
		}

        /// <summary>
        /// UniqueIDキャッシュ
        /// UniqueIDをプレフィックスとしてます。
        /// </summary>
		public IList UniqueIDList
		{
			get{ return (IList)GetData("UniqueIDList"); }
			set{ SetData("UniqueIDList", value); }
		}
		
		public Pop3Context() : base(){}

		protected Pop3Context(SerializationInfo info, StreamingContext context)
			:base(info, context) {}
		
		public override void GetObjectData(SerializationInfo info,  StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		public static Pop3Context GetContext()
		{
			// Creates the shared context lazily, on the first call.
			if (_Me == null) _Me = new Pop3Context();
			return _Me;
		}
		
		public static void SetContext(Pop3Context context)
		{
			_Me = context;
		}

		protected override void InitEntries()
		{
			// Until a connection is recorded, LastConnected reads as DateTime.MinValue.
			// UniqueIDList starts as an empty list.
			SetData("LastConnected" , DateTime.MinValue);
			SetData("UniqueIDList",new ArrayList(){});
		}
    }
#endregion
}
