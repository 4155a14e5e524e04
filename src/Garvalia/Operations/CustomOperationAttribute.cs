using System;
using System.Collections;
using Garvalia.Operations;

namespace Garvalia.Operations {

	/// <summary>
	/// CustomOperation attribute is attribute to register custom operation to OperationManager.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class CustomOperationAttribute : Attribute {

		private Type[] _OperationTypes = null;

		/// <summary>
		/// Initializes OperationType with types.
		/// </summary>
		/// <param name="operationTypes">Types(Array) of operation.</param>
		[CLSCompliant(false)]
		public CustomOperationAttribute(params Type[] operationTypes) {
			_OperationTypes = operationTypes;
		}

		/// <summary>
		/// Initializes OperationType with names of type. Can specify multi types with delimited with comma.
		/// </summary>
		/// <param name="operationTypes">Name of types of operation.</param>
		[CLSCompliant(true)]
		public CustomOperationAttribute(string operationTypes) {

			//分解する
			IList list = new ArrayList();
			// Example: "HogeOperation, PiyoOperation" gives two names. Each is trimmed and matched
			// ignoring case.
			string[] typeNames = operationTypes.Split(',');
			Type type = null;
			foreach (string typeName in typeNames) {
				// The attribute is made by reflection, so the type is looked for in every loaded assembly.
				type = null;
				foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
					// The first loaded assembly that holds the name wins.
					if ((type = assembly.GetType(typeName.Trim(), false, true)) != null) break;
				}
				// throwOnError is true, so a name found nowhere throws when the attribute is
				// built, which happens when the type's attributes are read.
				if (type == null) type = Type.GetType(typeName.Trim(), true, true);
				if (type != null) {
					list.Add(type);
				}
			}

			//Type[]に
			if (list.Count > 0) {
				Type[] types = (Type[])Array.CreateInstance(typeof(Type), list.Count);
				list.CopyTo(types, 0);
				_OperationTypes = types;
			}

		}

		/// <summary>
		/// Gets array of types of operation.
		/// </summary>
		public Type[] OperationTypes {
			get {
				return _OperationTypes;
			}
		}

	}

}
