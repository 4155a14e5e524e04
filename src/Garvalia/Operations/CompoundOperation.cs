using System;
using System.Collections;

namespace Garvalia.Operations {

	/// <summary>
	/// CompoundOperation is base class of compound operation which enables to compose operations to do more complex operation with ease.
	/// </summary>
	public abstract class CompoundOperation : IOperation, IStateable, IDisposable {

		/// <summary>
		/// Children run in the order added.
		/// </summary>
		private IList _Operations = new ArrayList();

		private StateableManager _StatMan = new StateableManager();

		private object[] _Parameters = null;

		private object _Result = null;

		/// <summary>
		/// When true, every child receives this operation's parameters. When false, the parameters
		/// are stored as a state and children get none from here.
		/// </summary>
		private bool _DeliverParams = false;

		/// <summary>
		/// Adds IOperation to operation chain.
		/// </summary>
		/// <param name="opr">Operations</param>
		public void AddOperation(IOperation opr) {
			if (opr != null) {
				_Operations.Add(opr);
			}
			else {
				throw new NullReferenceException(StringProvider.GetString("1040110021"));
			}
		}

		/// <summary>
		/// Inherits from IOperation.
		/// </summary>
		public void Dispose() {
			// After this, _Operations is null, so Init, Operate and AddOperation must not be
			// called again.
			_StatMan.Dispose();
			foreach (IOperation opr in _Operations) {
				if (opr is IDisposable) {
					((IDisposable)opr).Dispose();
				}
			}
			_Operations.Clear();
			_Operations = null;
			_Parameters = null;
			_Result = null;
		}

		/// <summary>
		/// Inherits from IOperation.
		/// </summary>
		public void Init() {
			_Parameters = null;
			_Result = null;
			// Children are reset too, since RunCommand calls Init only on this compound.
			_StatMan.Reset();
			foreach (IOperation opr in _Operations) {
				opr.Init();
			}
		}

		/// <summary>
		/// Inherits from IOperation.
		/// </summary>
		/// <param name="parameters"></param>
		public void SetParameter(params object[] parameters) {
			_Parameters = parameters;
		}

		/// <summary>
		/// Inherites from IOperation.
		/// </summary>
		/// <param name="opr"></param>
		public virtual void Operate(IOperatable opr) {

			if (!this.DeliverParams) {
				string opName = base.GetType().Name;
				// Drops the 9-character suffix "Operation" from the runtime type name:
				// "ImportOperation" gives the state "Import_PARAMETERS". A type name shorter than
				// 9 characters makes Substring throw.
				string method = opName.Substring(0, opName.Length - 9);
                AddState(new State(method + "_PARAMETERS", GetParameter()));
			}

			foreach (IOperation o in _Operations) {

				#region IStateable burden over/in

				IStateable stateable = o as IStateable;

				if (stateable != null) {
					// Passing all current states to each child lets it see the parameters and the
					// states left by earlier children.
					IState[] states = this.GetStates();
					if (states != null) {
						foreach (IState state in states) {
							stateable.AddState(state);
						}
					}
				}
				#endregion

				if (this.DeliverParams) o.SetParameter(this.GetParameter());

				o.Operate(opr);

				// Null results are ignored, so the last non-null child result becomes this
				// operation's result.
				SetResult(o.GetResult());

				#region IStateable burden out/over

				if (stateable != null) {
					// The child's states flow back so the next child and the caller can read them.
					IState[] results = stateable.GetStates();
					if (results != null) {
						foreach (IState state in results) {
							this.AddState(state);
						}
					}
				}
				#endregion

			}

		}

		/// <summary>
		/// Inherites from IOperation.
		/// </summary>
		/// <returns></returns>
		public object GetResult() {
			//オペレーションの結果が空だったときは、前の値をそのまま使い回す
			return _Result;
		}

        protected object[] GetParameter() {
			return _Parameters;
		}

        protected void SetResult(object result) {
            //***result = nullでresult初期化しないよう
            if (result != null)
            {
                _Result = result;
            }
		}

		#region IStateable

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
			if (states.Length > 0) {
				// Returns the first matching state's value. GetStates(name) must return an array
				// here, not null.
				return states[0].GetState();
			}
			else {
				return null;
			}
		}

		#endregion

		/// <summary>
		/// Flag which specify whether passes parameters to operation chain.
		/// </summary>
		public bool DeliverParams {
			get {
				return _DeliverParams;
			}
			set {
				_DeliverParams = value;
			}
		}

	}

}
