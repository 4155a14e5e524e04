using System;

using Garvalia.Operations;
using Garvalia.Net.Smtp;
using Garvalia.Net.RFC;
using Garvalia.Net.RFC.MIME;

namespace Garvalia.Net.Smtp.SmtpOperations
{
	/// <summary>
	/// SmtpAuthCramMD5CommandOperation の概要の説明です。
	/// </summary>
	public class SmtpAuthCramMD5CommandOperation : CustomOperationBase
	{
		public override void Operate(IOperatable opr)
		{
			throw new NotSupportedException();
		}
	}
}
