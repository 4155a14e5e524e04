using System;
using Garvalia.Operations;

namespace Garvalia.Operations {

	/// <summary>
	/// GetCustomPropertyOperation is built-in operation to get custom property from target.
	/// Usually this operation is do nothing since almost all of "Implicit Property Custom Operations" is supported by each types of objects.
	/// </summary>
	public class GetCustomPropertyOperation : CustomOperationBase {

		/// <summary>
		/// Inherits from IOperation.
		/// </summary>
		/// <param name="opr"></param>
		public override void Operate(IOperatable opr) {

			string key = null;

			object[] parameters = GetParameters();

			if (parameters != null) {
				if (parameters.Length == 1) {
					// A null key fails the is-string test and is rejected with the same error as a
					// wrong type.
					if (parameters[0] is string) {
						key = (string)parameters[0];
					}
					else {
						throw new ArgumentException(StringProvider.GetString("1040110007"), "parameters");
					}
				}
				else {
					throw new ArgumentException(StringProvider.GetString("1040110006"), "parameters");
				}
			}
			else {
				throw new ArgumentException(StringProvider.GetString("1040110005"), "parameters");
			}

			// opr is the manager's real target, which must implement ICustomProperty.
			ICustomProperty cus = opr as ICustomProperty;
			if (cus != null) {
				SetResult(cus.GetProperty(key));
			}
			else {
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

		}

	}

}
