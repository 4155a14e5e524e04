using System;
using Garvalia.Operations;

namespace Garvalia.Module {

	/// <summary>
	/// ModuleBase is base class for plugin module which works as custom operation.
	/// </summary>
	public abstract class ModuleBase : CustomOperationBase, IModule {

		/// <summary>
		/// Gets name of module.
		/// </summary>
		public abstract string Name {
			get;
		}

		/// <summary>
		/// Gets description of module.
		/// </summary>
		public abstract string Description {
			get;
		}

		/// <summary>
		/// Returns whether this module can be applied to specific type.
		/// </summary>
		/// <param name="t">Target type.</param>
		/// <returns></returns>
		public abstract bool CanApply(Type t);

		/// <summary>
		/// Gets expiration date of module. Never expires by default.
		/// </summary>
		public virtual DateTime Expire {
			get {
				// DateTime.MaxValue keeps ModuleLoader's DateTime.Now <= Expire test true, so
				// expiry never blocks registration.
				return DateTime.MaxValue;
			}
		}

		/// <summary>
		/// Gets whether module runs automatically when loaded. False by default.
		/// </summary>
		public virtual bool AutoRun {
			get {
				return false;
			}
		}

		/// <summary>
		/// Returns whether this module can be applied to specific object.
		/// </summary>
		/// <param name="o">Target object.</param>
		/// <returns></returns>
		public virtual bool CanApply(object o) {
			// o must not be null. The check goes by its runtime type, so an instance of a subclass
			// is judged by the subclass's Type.
			return CanApply(o.GetType());
		}

	}

}
