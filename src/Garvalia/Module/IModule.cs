using System;

namespace Garvalia.Module
{
    /// <summary>
    /// ModuleOperationでモジュールとして登録されるインターフェイスです。
    /// 本インターフェイスを持ったオブジェクトは、EwxarpIdeに追加時に自動でオブジェクトが生成されます。
    /// DLLに判定記念してください。
    /// </summary>
    public interface IModule
    {
        // モジュールの名前
        string Name { get; }
        // モジュールの説明
        string Description { get; }
        //モジュールの有効期限
        DateTime Expire { get; }
        // モジュールが自動実行されるかどうか
        Boolean AutoRun { get; }
        
        // 指定した Type にこのインターフェイスが定義された オブジェクトの実行処理を適用できるかどうか
        Boolean CanApply(Type t);
        // 指定した オブジェクトに対してこのインターフェイスが定義された オブジェクトの実行処理を適用できるかどうか
        Boolean CanApply(object o);
        
    }
}
