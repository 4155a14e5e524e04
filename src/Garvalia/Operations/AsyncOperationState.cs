namespace Garvalia.Operations {
	/// <summary>
	/// AsyncOperationState holds passed parameters and result of async operation.
	/// </summary>
	public class AsyncOperationState {

		/// <summary>
		/// Holds the manager's real target, not the manager.
		/// </summary>
		private object _Target = null;

		private object[] _Parameters = null;

		/// <summary>
		/// Set by the worker before the callback runs. When the command failed, it holds the thrown
		/// Exception instead of a value.
		/// </summary>
		private object _Result = null;

		/// <summary>
		/// Kept as the caller passed it, with or without the "Operation" suffix.
		/// </summary>
		private string _OperationName = null;

		/// <summary>
		/// Initializes AsyncOperationState.
		/// </summary>
		/// <param name="target">Target object.</param>
		/// <param name="operationName">Operation name.</param>
		/// <param name="parameters">Parameters.</param>
		public AsyncOperationState(object target, string operationName, object[] parameters) {
			_Target = target;
			_OperationName = operationName;
			_Parameters = parameters;
		}

		/// <summary>
		/// Gets or Sets operation name.
		/// </summary>
		public string OperationName {
			get {
				return _OperationName;
			}
			set {
				_OperationName = value;
			}
		}

		/// <summary>
		/// Gets or Sets parameters.
		/// </summary>
		public object[] Parameters {
			get {
				return _Parameters;
			}
			set {
				_Parameters = value;
			}
		}

		/// <summary>
		/// Gets or Sets result.
		/// </summary>
		public object Result {
			get {
				return _Result;
			}
			set {
				_Result = value;
			}
		}

		/// <summary>
		/// Gets or Sets target.
		/// </summary>
		public object Target {
			get {
				return _Target;
			}
			set {
				_Target = value;
			}
		}

	}

}
