/*
 * Pairs a required non-empty name with any state object, exposes both through IState, and carries
 * both through ISerializable under the keys "StateName" and "State".
 */
using System;
using System.Runtime.Serialization;

namespace Garvalia
{
	/// <summary>
	/// Stateオブジェクトクラスです。
	/// </summary>
	[Serializable()]
	public class State : IState,ISerializable
	{
		private object _State = null;
		private string _StateName = null;
		/// <summary>
		/// Stateオブジェクトを初期化します。
		/// </summary>
		/// <param name="name">Stateの状態値</param>
		/// <param name="state">Stateオブジェクト</param>
		public State(string name , object state)
		{
			// Null and "" are both rejected with the same message key the StateName setter uses,
			// so a State built here always starts with a usable name.
			if(name == null || name.Length == 0) throw new GarvaliaException(StringProvider.GetString("1040130002"));
			_StateName = name;
			_State = state;
		}

		#region ISerializable メンバ
		/// <summary>
		/// ISerializableインターフェースのデシリアライズ処理用コンストラクタです。
		/// </summary>
		/// <param name="info">シリアライズされたオブジェクトの情報です。</param>
		/// <param name="context">このメソッドが呼ばれたストリームのコンテキストです。</param>
		public State(SerializationInfo info, StreamingContext context)
		{
			_StateName = info.GetString("StateName");
			// The state object comes back as whatever was serialized, and it may be null because
			// the constructor accepts a null state.
			_State = info.GetValue("State",typeof(object));
		}
		/// <summary>
		/// ISerializableインターフェースのシリアライズ処理指定メソッドです。 
		/// </summary>
		/// <param name="info">シリアライズされたオブジェクトの情報です。</param>
		/// <param name="context">シリアライズストリームのコンテキストです。</param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("StateName",_StateName);
			info.AddValue("State",_State);
		}
		#endregion
		#region IState メンバ
		/// <summary>
		/// Stateオブジェクトを取得します。
		/// </summary>
		/// <returns>Stateオブジェクト</returns>
		public object GetState()
		{
			return _State;
		}
		/// <summary>
		/// Stateオブジェクトを識別するための値を参照設定します。
		/// </summary>
		public string StateName
		{
			get
			{
				return _StateName;
			}
			set
			{
				// Same check as the constructor, so a rename can never leave the name empty.
				if(value == null || value.Length == 0) throw new GarvaliaException(StringProvider.GetString("1040130002"));
				_StateName = value;
			}
		}
	
		#endregion
	}
}
