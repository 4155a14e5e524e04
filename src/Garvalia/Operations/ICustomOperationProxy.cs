namespace Garvalia.Operations
{
	/// <summary>
	/// AOPのインターフェイスです。IOperatableのAddOperationProxyで追加することができます。
	/// </summary>
	/// <seealso cref="Garvalia.Operations.IOperatable#AddOperationProxy"/>
	public interface ICustomOperationProxy : IOperation
	{
		/// <summary>
		/// AOPが適用される元のIOperationを定義、取得します。
		/// </summary>
		IOperation Target
		{
			// A proxy wraps Target; setting it decides which operation the proxy runs around.
			get;
			set;
		}
	}
}
