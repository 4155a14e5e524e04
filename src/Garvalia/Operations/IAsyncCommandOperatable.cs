namespace Garvalia.Operations
{
    /// <summary>
    /// コマンドを名前で実行できるIOperatableの規定クラスです。
    /// 本クラスでは、指定したコマンドで実際の処理を行っているIOperationを使用して指定した命令を実行します。
    /// </summary>
    public interface IAsyncCommandOperatable : ICommandOperatable, IOperatable
    {
        /// <summary>
        /// 指定したコマンドを実行します。
        /// 非同期実行を行い完了したタイミングで指定したコードが callbackにより呼ばれます。
        /// </summary>
        /// <param name="command">実行コマンド</param>
        /// <param name="callback">実行終了時のコールバック</param>
        void AsyncRunCommand(string command, AsyncOperationCallback callback, params object[] parameters);
        
    }
}
