namespace Garvalia.Operations {
	/// <summary>
	/// StateableOperationBase inherits CustomOperationBase.
	/// Provides stateable feature into its operation.
	/// </summary>
	public abstract class StateableOperationBase : CustomOperationBase, IStateable {

		/// <summary>
		/// States persist across runs, since IOperation.Init clears the parameters and result but
		/// does not touch this manager.
		/// </summary>
		private StateableManager _StatMan = new StateableManager();

		/// <summary>
		/// Adds State.
		/// </summary>
		/// <param name="state"></param>
		public void AddState(IState state) {
			if (_StatMan != null) {
				_StatMan.AddState(state);
			}
			else {
				throw new GarvaliaException(StringProvider.GetString("1040130099"));
			}
		}

		/// <summary>
		/// Adds States.
		/// </summary>
		/// <param name="states"></param>
		public void AddState(IState[] states) {
			if (_StatMan != null) {
				_StatMan.AddState(states);
			}
			else {
				throw new GarvaliaException(StringProvider.GetString("1040130099"));
			}
		}

		/// <summary>
		/// Gets States.
		/// </summary>
		/// <returns></returns>
		public IState[] GetStates() {
			if (_StatMan != null) {
				return _StatMan.GetStates();
			}
			else {
				throw new GarvaliaException(StringProvider.GetString("1040130099"));
			}
		}

		/// <summary>
		/// Gets States with specific keyword.
		/// </summary>
		/// <param name="name">Keyword</param>
		/// <returns></returns>
		public IState[] GetStates(string name) {
			if (_StatMan != null) {
				return _StatMan.GetStates(name);
			}
			else {
				throw new GarvaliaException(StringProvider.GetString("1040130099"));
			}
		}

		/// <summary>
		/// Returns whether contains state with specific keyword.
		/// </summary>
		/// <param name="name">Keyword</param>
		/// <returns></returns>
		public bool HasState(string name) {
			if (_StatMan != null) {
				return _StatMan.HasState(name);
			}
			else {
				throw new GarvaliaException(StringProvider.GetString("1040130099"));
			}
		}

		/// <summary>
		/// Gets a state value with specific keyword.
		/// </summary>
		/// <param name="name">Keyword</param>
		/// <returns></returns>
		public object GetStateValue(string name) {
			IState[] states = GetStates(name);
			// Returns the first matching state's value, or null when there is none.
			if (states != null && states.Length > 0) {
				return states[0].GetState();
			}
			else {
				return null;
			}
		}

	}

}
