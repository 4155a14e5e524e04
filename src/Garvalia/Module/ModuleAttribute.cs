using System;

namespace Garvalia.Module {

	/// <summary>
	/// ModuleAttribute is attribute to enable plugin module system.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ModuleAttribute : Attribute {

	}

}
