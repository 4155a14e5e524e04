using Garvalia;
using Garvalia.Operations;

namespace Garvalia.Operations
{
	/// <summary>
	/// IOperationを定義可能なオブジェクトです。
	/// </summary>
	public interface IOperatable
	{
		/// <summary>
		/// 指定したIOperationを実行します。
		/// </summary>
		/// <param name="opr">実行するIOperation</param>
		void RunOperation(IOperation opr);
	}
}
