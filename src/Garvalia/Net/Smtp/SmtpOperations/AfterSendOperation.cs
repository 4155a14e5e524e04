/*
 * Operate is empty, so running this operation sends nothing and leaves every state unchanged.
 */
using Garvalia.Operations;

namespace Garvalia.Net.Smtp.SmtpOperations
{
	/// <summary>
	/// AfterSendOperation の概要の説明です。
	/// </summary>
	public class AfterSendOperation  : StateableOperationBase
	{
		public override void Operate(IOperatable opr)
		{
		}
	}
}
