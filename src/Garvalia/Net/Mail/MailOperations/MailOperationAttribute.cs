using System;
using Garvalia.Operations;
using Garvalia.Net.RFC.MIME;

namespace Garvalia.Net.Mail.MailOperations
{
	/// <summary>メール操作を表す属性です</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class MailOperationAttribute : CustomOperationAttribute
	{
		/// <summary>操作インスタンスを初期化する</summary>
		/// <param name='operationTypes'>登録する型のアレイ</param>
		[CLSCompliant(false)]
		public MailOperationAttribute(params Type[] operationTypes) : base(operationTypes)
		{
		}

		/// <summary>操作インスタンスを初期化する</summary>
		[CLSCompliant(true)]
		public MailOperationAttribute(string operationTypes) : base(operationTypes)
		{
		}
	}
}
