using System;
using System.IO;
using System.Reflection;
using Garvalia.Operations;

namespace Garvalia.Module {

	/// <summary>
	/// ModuleLoader loads plugin modules from assembly and registers them to target as operations.
	/// </summary>
	public class ModuleLoader {

		private object _Target = null;

		/// <summary>
		/// Initializes ModuleLoader with target.
		/// </summary>
		/// <param name="target">Target object which receives modules.</param>
		public ModuleLoader(object target) {
			_Target = target;
		}

		/// <summary>
		/// Loads modules from assembly file.
		/// </summary>
		/// <param name="path">Path of assembly file.</param>
		public void LoadModule(string path) {
			try {
				Assembly assembly = Assembly.LoadFrom(path);
				Type[] types = assembly.GetTypes();
				foreach (Type type in types) {
					// Only types that declare ModuleAttribute themselves count. A subclass of a
					// module class is skipped unless it carries the attribute too.
					if (type.IsDefined(typeof(ModuleAttribute), false)) {
						// Needs a public parameterless constructor. A failure here stops the rest
						// of the assembly and surfaces as GarvaliaException.
						object instance = Activator.CreateInstance(type);
						IModule module = instance as IModule;
						IOperation operation = instance as IOperation;
						ICommandOperatable operatable = _Target as ICommandOperatable;
						// The instance must be both IModule and IOperation, and the target must be
						// ICommandOperatable; otherwise the type is skipped silently.
						if (module != null && operation != null && operatable != null && module.CanApply(_Target)) {
							if (DateTime.Now <= module.Expire) {
								// The type's simple name is the command, and the manager appends
								// "Operation" when it is missing.
								operatable.AddOperation(type.Name, operation);
							}
							if (module.AutoRun) {
								operatable.RunCommand(type.Name, new object[0]);
							}
						}
					}
				}
			}
			catch (FileNotFoundException ex) {
				throw new GarvaliaException(StringProvider.GetString("1040110051"), ex);
			}
			catch (Exception ex) {
				throw new GarvaliaException(StringProvider.GetString("1040110052"), ex);
			}
		}

	}

}
