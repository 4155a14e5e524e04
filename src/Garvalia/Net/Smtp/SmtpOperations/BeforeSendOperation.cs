/*
 * Operate has an empty body; running it sends nothing to the server.
 */
using Garvalia.Operations;
namespace Garvalia.Net.Smtp.SmtpOperations
{
	/// <summary>
	/// BeforeSendOperation の概要の説明です。
	/// </summary>
	public class BeforeSendOperation : StateableOperationBase
	{
		public override void Operate(IOperatable opr)
		{
		}
	}
}
