using System;
using Garvalia.Operations;

namespace Garvalia.Operations {

	/// <summary>
	/// AsCustomOperation attribute is attribute to register specific method as custom operation.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
	public class AsCustomOperationAttribute : Attribute {

	}

}
