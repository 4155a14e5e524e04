using System;
using Garvalia.Operations;

namespace Garvalia.Operations {
	/// <summary>
	/// SystemOperationAttribute attribute is special attribute to regsiter system operation.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SystemOperationAttribute : CustomOperationAttribute {

		/// <summary>
		/// Inherits from base class CustomOperation.
		/// </summary>
		/// <param name="operationTypes"></param>
		[CLSCompliant(false)]
		public SystemOperationAttribute(params Type[] operationTypes)
			: base(operationTypes) {
		}

		/// <summary>
		/// Inherits from base class CustomOperation.
		/// </summary>
		/// <param name="operationTypes"></param>
		[CLSCompliant(true)]
		public SystemOperationAttribute(string operationTypes)
			: base(operationTypes) {
		}

	}

}
