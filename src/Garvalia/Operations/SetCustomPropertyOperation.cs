using System;
using Garvalia.Operations;

namespace Garvalia.Operations {

	/// <summary>
	/// SetCustomPropertyOperation is built-in operation to set custom property to target.
	/// Usually this operation is do nothing since almost all of "Implicit Property Custom Operations" is supported by each types of objects.
	/// </summary>
	public class SetCustomPropertyOperation : CustomOperationBase {

		/// <summary>
		/// Inherits from IOperation.
		/// </summary>
		/// <param name="opr"></param>
		public override void Operate(IOperatable opr) {

			string key = null;

			object obj = null;

			object[] parameters = GetParameters();

			if (parameters != null) {
				if (parameters.Length == 2) {
					// Exactly two parameters are taken: a non-null string key, then the value,
					// which may be null.
					if (parameters[0] is string) {
						key = (string)parameters[0];
						obj = parameters[1];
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
				throw new ArgumentNullException("parameters", StringProvider.GetString("1040110005"));
			}

			ICustomProperty cus = opr as ICustomProperty;
			if (cus != null) {
				// No result is set, so RunCommand returns null for this command.
				cus.SetProperty(key, obj);
			}
			else {
				throw new NotSupportedException(StringProvider.GetString("1040110020"));
			}

		}

	}

}
