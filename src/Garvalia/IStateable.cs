namespace Garvalia
{
	/// <summary>
	/// Stateを保持できるオブジェクトのインターフェイスです。
	/// </summary>
	public interface IStateable
	{
		/// <summary>
		/// 登録されている状態の配列を取得します。
		/// </summary>
		/// <returns>状態オブジェクト配列</returns>
		IState[] GetStates();
		/// <summary>
		/// オブジェクトの状態を追加します。
		/// </summary>
		/// <param name="state">状態オブジェクト</param>
		void AddState(IState state);
	}
}
