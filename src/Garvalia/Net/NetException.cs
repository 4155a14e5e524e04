using System;
using System.Runtime.Serialization;

namespace Garvalia.Net
{
	/// <summary>
	/// <summary lang="en">Generic Net type exception</summary>
	/// <summary lang="ja">Net type 汎用例外</summary><hideinheritance/>
	/// <remarks>
	/// <summary lang="en">Generic Net type exception</summary>
	/// <summary lang="ja">Net type 汎用例外</summary>
	/// </remarks>
	[Serializable()]
	public class NetException : Exception
	{
		/// <summary>
		/// <summary lang="en">Constructor</summary>
		/// <summary lang="ja">Constructor</summary>
		/// <remarks>
		/// <summary lang="en">Constructor</summary>
		/// <summary lang="ja">Constructor</summary>
		/// </remarks>
		public NetException() : base()
		{
		}

		/// <summary>
		/// <summary lang="en">Constructor</summary>
		/// <summary lang="ja">Constructor</summary>
		/// <remarks>
		/// <summary lang="en">Constructor</summary>
		/// <summary lang="ja">Constructor</summary>
		/// </remarks>
		/// <param name="message">Exception message text</param>
		public NetException(string message) : base(message)
		{
		}

		/// <summary>
		/// <summary lang="en">Constructor</summary>
		/// <summary lang="ja">Constructor</summary>
		/// <remarks>
		/// <summary lang="en">Constructor</summary>
		/// <summary lang="ja">Constructor</summary>
		/// </remarks>
		/// <param name="message">Exception message text</param>
		/// <param name="innerException">The exception that caused this exception</param>
		public NetException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// <summary lang="en">Deserialization constructor</summary>
		/// <summary lang="ja">逆シリアル化コンストラクタ</summary>
		/// <remarks>
		/// <summary lang="en">Deserialization constructor</summary>
		/// <summary lang="ja">逆シリアル化コンストラクタ</summary>
		/// </remarks>
		/// <param name="info">Serialized information of serialization and deserialization objects</param>
		/// <param name="context">Responsible for serialization and deserialization contexts</param>
		protected NetException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		/// <summary>
		/// <summary lang="en">Serialization action</summary>
		/// <summary lang="ja">Serialization action</summary>
		/// <remarks>
		/// <summary lang="en">Serialization action</summary>
		/// <summary lang="ja">Serialization action</summary>
		/// </remarks>
		/// <param name="info">Serialized information of serialization and deserialization objects</param>
		/// <param name="context">Responsible for serialization and deserialization contexts</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The exception adds no fields, so only the base data is serialized.
			base.GetObjectData(info, context);
		}
	}
}
