/*
 * Header field type that reports itself as unstructured whatever its name or body. Its
 * constructors only pass through to RFCHeaderField, and it adds nothing of its own to
 * serialization.
 */
namespace Garvalia.Net.RFC
{
	using System;
	using System.Text;
	using Garvalia.Operations;
	using System.Runtime.Serialization;
	/// <summary>
	///	<para>RFC選用表頭欄位類別。</para>
	/// </summary>
	/// <remarks>
	///	章節：2.2.3
	///	<para>
	///	依定義：可選表頭以X-開頭。有些新表頭會在表頭名稱前加上X-表示已改為可選表頭。
	///	</para>
	///	<para>
	///	RFCOptionalHeaderField類別存在的原因是因為X-created-by不是結構化表頭。
	///	其格式沒有已定義的表頭結構。
	///	</para>
	/// </remarks>
	[AsCustomOperation]
	[Serializable()]
	public class RFCOptionalHeaderField : RFCHeaderField,ISerializable
	{
		#region Constructors
		/// <summary>
		/// 非結構化的表頭，沒有任何參數資料，例如：scubject, x-sendermail-status
		/// </summary>
		public RFCOptionalHeaderField(RFCHeaderField prototype)
			:base(prototype)
		{	
		}

		public RFCOptionalHeaderField(string name, string value, Encoding encoding)
			:base(name, value, encoding)
		{
		}

		protected RFCOptionalHeaderField(SerializationInfo info, StreamingContext context)
			:base(info,context)
		{
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Because this class is not plain RFCHeaderField, RFCMessage.AddHeaderField stores it as
		/// given unless it reports a message id, id list or date-time.
		/// </summary>
		public override bool IsUnstructured
		{
			get
			{
				return true;
			}
		}
		#endregion
	
	}
}
