/*
 * Pop3Response throws this sealed exception with the server's "-ERR" line as its message. The
 * private constructor serves deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Garvalia.Net.Pop3
{
	/// <summary>
	/// POP3クラスで発生する例外
	/// </summary>
	[Serializable()]
	public sealed class Pop3Exception : Exception
	{
		public Pop3Exception(string message) : base(message) {}
		private Pop3Exception(SerializationInfo info, StreamingContext context) : base(info, context){}
	}
}
