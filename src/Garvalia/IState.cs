namespace Garvalia
{
	/// <summary>
	/// Stateオブジェクトのインターフェイスです。
	/// </summary>
	public interface IState
	{
		/// <summary>
		/// Stateオブジェクトを取得します。
		/// </summary>
		/// <returns>Stateオブジェクト</returns>
		object GetState();
		/// <summary>
		/// Stateオブジェクトを識別するための値を参照設定します。
		/// </summary>
		string StateName
		{
			// Implementations in this library reject null or empty names; see State.
			get;
			set;
		}
	}
}
