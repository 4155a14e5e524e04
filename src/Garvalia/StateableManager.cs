/*
 * Keeps a list of IState objects without duplicates and answers lookups by StateName. Both lookups
 * return null rather than an empty array when nothing matches, and HasState is built on that null.
 */
using System;
using System.Collections;

namespace Garvalia
{
	/// <summary>
	/// Stateableオブジェクトを実装するオブジェクトのStateを管理するクラスです。
	/// </summary>
	public class StateableManager : IStateable , IDisposable
	{
		/// <summary>
		/// Stateableオブジェクトを初期化します。
		/// </summary>
		public StateableManager()
		{

		}
		private IList _States = new ArrayList();
		#region IDisposable メンバ
		/// <summary>
		/// StateableManaregを破棄します。
		/// </summary>
		public void Dispose()
		{
			// 状態情報のリストを破棄
			_States.Clear();
			// After Dispose the list is gone, so any further call on this manager throws
			// NullReferenceException.
			_States = null;
		}
		#endregion
		#region IStateable メンバ

		/// <summary>
		/// Stateセンターにオブジェクトの状態を追加します。
		/// </summary>
		/// <param name="state">状態オブジェクト</param>
		public void AddState(IState state)
		{
			if(state == null) throw new NullReferenceException(StringProvider.GetString("1040130004"));
			// Contains compares with Equals, so adding the same instance twice keeps one entry.
			// Two distinct State objects with equal names are both kept, since State does not
			// override Equals.
			if(!_States.Contains(state))_States.Add(state);
		}

		/// <summary>
		/// Stateセンターにオブジェクトの状態を追加します。
		/// </summary>
		/// <param name="states">状態オブジェクト配列</param>
		public void AddState(IState[] states)
		{
			foreach(IState state in states)
			{
				AddState(state);
			}
		}

		/// <summary>
		/// Stateセンターから登録されている状態の配列を取得します。
		/// </summary>
		/// <returns></returns>
		public IState[] GetStates()
		{
			if(_States.Count > 0)
			{
				IState[] result = (IState[])Array.CreateInstance(typeof(IState),_States.Count);
				_States.CopyTo(result,0);
				return result;
			}
			// This returns null, not an empty array, so callers must check for null before
			// iterating.
			return null;
		}
		/// <summary>
		/// 指定したStateオブジェクトを識別するための値と同一の状態を持つStateの配列を返します。
		/// </summary>
		/// <param name="name">Stateオブジェクトを識別するための値</param>
		/// <returns></returns>
		public IState[] GetStates(string name)
		{
			IList results = new ArrayList();
			foreach(IState state in _States)
			{
				// This is called on each stored name, so a stored state whose StateName is null
				// throws here. A null argument simply matches nothing.
				if (state.StateName.Equals(name))
				{
					results.Add(state);
				}
			}

			if (results.Count > 0)
			{
				IState[] result = (IState[])Array.CreateInstance(typeof(IState),results.Count);
				results.CopyTo(result,0);
				return result;
			}
			return null;
		}
		/// <summary>
		/// 保持されているStateオブジェクトを全て初期化します。
		/// </summary>
		public void Reset()
		{
			_States.Clear();
		}

		/// <summary>
		/// 指定された名前のStateオブジェクトが登録されているかを返します。 
		///</summary> 
		public bool HasState(string name)
		{
			IState[] states = GetStates(name);
			if(states != null && states.Length > 0) return true;
			return false;
		}
		#endregion
	}
}
