namespace Garvalia.Operations
{
    /// <summary>
    /// コマンドを名前で実行できるIOperatableの規定クラスです。
    /// 本クラスでは、指定したコマンドで実際の処理を行っているIOperationを使用して指定した命令を実行します。
    /// </summary>
    public interface ICommandOperatable : IOperatable
    {
        /// <summary>
        /// 指定したコマンドで処理を行うIOperationを登録します。
        /// </summary>
        /// <param name="command">登録するコマンド名</param>
        /// <param name="opr">指定したコマンドで処理を行うIOperation</param>
        void AddOperation(string command , IOperation opr);
        /// <summary>
        /// このIOperatableによって実行されるIOperationにAOPを掛けることができるICustomOperationProxyオブジェクトを追加します。
        /// </summary>
        /// <param name="command">AOPを掛けたいコマンド名</param>
        /// <param name="proxy">AOPを実現するICustomOperationProxyオブジェクト</param>
        /// <seealso cref="Garvalia.Operations.ICustomOperationProxy"/>
        void AddOperationProxy(string command , ICustomOperationProxy proxy);
        /// <summary>
        /// 指定した名前のコマンドを実行し、結果のオブジェクトを返します。
        /// </summary>
        /// <param name="command">実行コマンド</param>
        /// <returns>処理結果のオブジェクト</returns>
        object RunCommand(string command, params object[] parameters);
        
    }
}
