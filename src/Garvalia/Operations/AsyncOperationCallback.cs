namespace Garvalia.Operations
{
    /// <summary>
    /// 非同期実行完了時のコールバックです。
    /// メインスレッド以外のスレッドから呼ばれるため、メインスレッドのオブジェクトにアクセスを行う場合は、 Syntheri経由操作をメインスレッドで行ってください。
    /// </summary>
    public delegate void AsyncOperationCallback(AsyncOperationState state);
}
