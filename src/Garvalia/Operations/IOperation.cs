using System;

namespace Garvalia.Operations
{
    /// <summary>
    /// 操作を行うクラスのインターフェイスです。
    /// 実際の処理を実行するオブジェクトは、IOperatableが実行時に015行われます。
    /// </summary>
    public interface IOperation
    {
        /// <summary>
        /// 初期化処理を行います。
        /// 処理のためのリソースを取得したい場合などに使用します。
        /// </summary>
        void Init();
        /// <summary>
        /// 操作対象のオブジェクトを持ったIOperatableのオブジェクトが指定され、IOperationが操作を行います。
        /// </summary>
        /// <param name="opr">操作対象を取得できるIOperatableオブジェクト</param>
        void Operate( IOperatable opr );
        /// <summary>
        /// パラメータを指定します。
        /// </summary>
        /// <param name="parameters">パラメータ</param>
        void SetParameter(params Object[] parameters);
        /// <summary>
        /// 処理結果のオブジェクトを取得します。
        /// </summary>
        /// <returns>処理結果のオブジェクト</returns>
        Object GetResult();    
    }
}
