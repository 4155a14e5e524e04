using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.Xml;
using Garvalia.Operations;

namespace Garvalia.Operations {

	/// <summary>
	/// CustomOperationManager is operable class which able to enable operations.
	/// There are 2 usages to implement operations.
	/// 
	/// 1.Method Mixin
	/// Simply give AsCustomOperation attribute to class.
	/// All methods which has AsCustomOperation attribute are implementes itself to manager.
	/// Next section is example.
	/// 
	/// using System;
	/// using Garvalia.Operations;
	/// [AsCustomOperation]
	/// public class Foo {
	/// 
	/// 	//This method is implemented to interface automatically
	/// 	//Do not implement interface or inherit from base class.
	/// 	[AsCustomOperation]
	/// 	public object Hoge(params object[] parameters){
	/// 		return "Success!";
	/// 	}
	/// 
	/// }
	/// 
	/// 
	/// 
	/// 2.Plug-in
	/// Target object can have its own connection with any kinds of operations.
	/// 
	/// using System;
	/// using Garvalia.Operations;
	/// [CustomOperation("HogeOperation,PiyoOperation")]
	/// public class Foo {
	/// 
	/// 	//Create operation with multiple types of operation.
	/// 	public object Execute(){
	/// 		return this.RunCommand("Hoge");
	/// 	}
	/// 
	/// }
	/// 
	/// </summary>
	public class CustomOperationManager : IOperatable, IDisposable, ICommandOperatable, IAsyncCommandOperatable {

		private IOperatable REAL_TARGET = null;

		/// <summary>
		/// Keys always end in "Operation", so "Save" and "SaveOperation" name the same entry.
		/// Lookups are case-sensitive.
		/// </summary>
		private IDictionary OPERATIONS = new Hashtable();

		/// <summary>
		/// Inherits form IDisposable.
		/// </summary>
		public void Dispose() {
			REAL_TARGET = null;
			// Each value is cast to IDisposable, so every registered operation must implement it
			// for Dispose to finish.
			foreach (IDisposable opr in OPERATIONS.Values) {
				opr.Dispose();
			}
			OPERATIONS.Clear();
			OPERATIONS = null;
		}

		/// <summary>
		/// Returns whether the command is able to operate.
		/// </summary>
		/// <param name="command">Command name</param>
		/// <returns></returns>
		public bool CanOperate(string command) {
			if (command == null) {
				throw new GarvaliaException(StringProvider.GetString("1040110018"));
			}

			if (!command.EndsWith("Operation")) {
				command = command + "Operation";
			}

			return OPERATIONS.Contains(command);
		}

		/// <summary>
		/// Initiaizes CustomOperationManager.
		/// </summary>
		/// <param name="realTarget">Real target.</param>
		public CustomOperationManager(IOperatable realTarget) {
			REAL_TARGET = realTarget;

			//すべてのメソッドに対して、
			//Custom Operationアトリビュートを設置されていれば
			//メソッドごとのオペレーションに
			Type type = REAL_TARGET.GetType();
			ArrayList cOprMethods = new ArrayList();

			//クラスレベルのアトリビュートを設置したとき
			if (type.IsDefined(typeof(AsCustomOperationAttribute), false)) {
				// The class-level attribute registers every public method, including inherited
				// ones such as ToString.
				cOprMethods.AddRange(type.GetMethods());
			}
			//メソッドレベルの場合はこっち
			else {
				MethodInfo[] methods = type.GetMethods();
				foreach (MethodInfo method in methods) {
					if (method.IsDefined(typeof(AsCustomOperationAttribute), false)) {
						cOprMethods.Add(method);
					}
				}

			}

			//メソッドごとのオペレーション
			foreach (MethodInfo cOprMethod in cOprMethods) {
				// Adapters come first so that CustomOperation types with the same name replace
				// them, and the proxies below wrap whatever ended up registered.
				AddOperation(cOprMethod.Name, new CustomOperationAdapter(cOprMethod.Name));
			}

			//アトリビュートでCustomOperationがつけてあったらそのオペレーションを追加
			object[] objs = type.GetCustomAttributes(true);
			foreach (Attribute attr in objs) {
				CustomOperationAttribute attrCOpr = attr as CustomOperationAttribute;
				if (attrCOpr != null) {
					Type[] oprTypes = attrCOpr.OperationTypes;
					foreach (Type oprType in oprTypes) {
						string typeName = oprType.Name;
						if (!typeName.EndsWith("Operation")) {
							// Types must be named with the "Operation" suffix, and the name
							// becomes the key unchanged.
							throw new GarvaliaException(StringProvider.GetString("1040110011"));
						}
						// Needs a public parameterless constructor and a type that implements
						// IOperation, or the cast throws.
						AddOperation(typeName, (IOperation)Activator.CreateInstance(oprType));
					}
				}
			}

			//メソッドごとに設置されているアトリビュートを確認
			foreach (MethodInfo cOprMethod in cOprMethods) {
				object[] attrs = cOprMethod.GetCustomAttributes(true);
				if ((attrs != null) && (attrs.Length > 0)) {
					//メソッドレベルにオペレーションプロキシがくっつけてあったら、
					//かぶせる
					foreach (Attribute attr in attrs) {
						CustomOperationProxyAttribute attrProxy = attr as CustomOperationProxyAttribute;
						if (attrProxy != null) {
							// Each proxy attribute wraps the current entry, so several proxies on
							// one method nest, each wrapping the previous one.
							AddOperationProxy(cOprMethod.Name, attrProxy.CustomOperationProxy);
						}
					}
				}
			}

			cOprMethods.Clear();
			cOprMethods = null;
		}

		/// <summary>
		/// Adds operation proxy(decorator) to a specific operation.
		/// </summary>
		/// <param name="operationName">Target operation name</param>
		/// <param name="proxy">Proxy</param>
		public void AddOperationProxy(string operationName, ICustomOperationProxy proxy) {
			if (!operationName.EndsWith("Operation")) {
				operationName = operationName + "Operation";
			}
			IOperation opr = (IOperation)OPERATIONS[operationName];
			if (opr != null) {
				// The proxy replaces the entry and holds the former operation as Target. The name
				// must already be registered.
				proxy.Target = opr;
				OPERATIONS[operationName] = proxy;
			}
			else {
				throw new GarvaliaException(StringProvider.GetString("1040110010"));
			}
		}

		/// <summary>
		/// Executes operation with this class.
		/// </summary>
		/// <param name="opr"></param>
		public void RunOperation(IOperation opr) {
			opr.Operate(REAL_TARGET);
		}

		/// <summary>
		/// Registers operation.
		/// </summary>
		/// <param name="command">Operation name</param>
		/// <param name="opr">Operation</param>
		public void AddOperation(string command, IOperation opr) {
			if (!command.EndsWith("Operation")) {
				command = command + "Operation";
			}
			// Overwrites any operation already under this name.
			OPERATIONS[command] = opr;
		}


		/// <summary>
		/// Executes operation and its result.
		/// </summary>
		/// <param name="command">Operation name</param>
		/// <param name="parameters">Parameters to be passed.</param>
		/// <returns></returns>
		public object RunCommand(string command, params object[] parameters) {
			if (!command.EndsWith("Operation")) {
				command = command + "Operation";
			}
			if (OPERATIONS.Contains(command)) {
				IOperation opr = (IOperation)OPERATIONS[command];
				// One operation instance serves every call of its command, so calls take turns.
				lock (opr) {
					// Init clears the previous call's parameters and result before the new ones
					// are set.
					opr.Init();
					opr.SetParameter(parameters);
					opr.Operate(REAL_TARGET);
					object result = opr.GetResult();
					return result;
				}
			}
			else {
				throw new ArgumentException(StringProvider.GetString("1040110010"));
			}
		}

		/// <summary>
		/// Asynchronusly runs operation and its result.
		/// </summary>
		/// <param name="command"></param>
		/// <param name="callback"></param>
		/// <param name="parameters"></param>
		public void AsyncRunCommand(string command, AsyncOperationCallback callback, params object[] parameters) {
			AsyncOperationState state = new AsyncOperationState(REAL_TARGET, command, parameters);
			ThreadStart worker = delegate() { AsyncRunCommandCore(state, callback); };
			// A new thread is made per call, and the callback runs on that worker thread, not the
			// caller's.
			Thread thread = new Thread(worker);
			thread.Start();
		}

		/// <summary>
		/// Core interface of AsyncRunCommand which do async operation and triggers specified callback method with result.
		/// An exception that the command throws is handed to the callback as its result.
		/// </summary>
		private void AsyncRunCommandCore(AsyncOperationState state, AsyncOperationCallback callback) {

			string command = state.OperationName;

			object[] parameters = state.Parameters;

			object result;
			try {
				result = this.RunCommand(command, parameters);
			}
			catch (Exception e) {
				result = e;
			}

			state.Result = result;
			
			if (callback != null) {
				// Without a callback, the result, including any exception, is dropped.
				callback.Invoke(state);
			}

		}

		/// <summary>
		/// Executes xml-based command.
		/// </summary>
		/// <param name="doc"></param>
		public void OperateXmlCommand(XmlDocument doc) {
			XmlNode root = doc.DocumentElement;
			foreach (XmlNode node in root.ChildNodes) {
				//command needs to be child of root since command is defined as child of operation-set.
				//I think it's better to define operarion-set as root of xml-based command.
				if (node.NodeType == XmlNodeType.Element && node.Name.Equals("command")) {
					// The first operation that accepts the node handles it. Hashtable order is
					// unspecified, so when several accept, which one runs is not defined.
					foreach (IOperation opr in OPERATIONS.Values) {
						IXmlCommand cElem = opr as IXmlCommand;
						if (cElem != null) {
							if (cElem.CanParseXmlCommand(node)) {
								cElem.ParseXmlCommand(node);
								// RunOperation neither calls Init nor reads the result, so the
								// operation runs with what InitFromXml gave it.
								RunOperation(opr);
								break;
							}
						}
					}
				}
				
			}
		}

		/// <summary>
		/// CustomOperationAdapter is a adapter class which treats method as operation.
		/// </summary>
		public class CustomOperationAdapter : CustomOperationBase {

			private string _MethodName = null;

			/// <summary>
			/// Initializes with method name.
			/// </summary>
			/// <param name="methodName"></param>
			public CustomOperationAdapter(string methodName) {
				if (methodName != null) {
					_MethodName = methodName;
				}
				else {
					throw new GarvaliaException(StringProvider.GetString("1040110014"));
				}
			}

			/// <summary>
			/// Inherits from CustomOperationBase.
			/// </summary>
			/// <param name="opr"></param>
			public override void Operate(IOperatable opr) {
				// opr is the manager's real target, so the method is invoked on it and looked up
				// again on every call.
				Type type = opr.GetType();
				MethodInfo[] methods = type.GetMethods();
				foreach (MethodInfo method in methods) {
					// Of overloads, the one that takes as many parameters as were passed.
					if (method.Name.Equals(_MethodName) && method.GetParameters().Length == (GetParameters() == null ? 0 : GetParameters().Length)) {
						// Argument types are not checked before Invoke, and an exception thrown by
						// the method arrives wrapped in TargetInvocationException. If no overload
						// matches, nothing runs and the result stays as Init left it.
						SetResult(method.Invoke(opr, GetParameters()));
						break;
					}
				}
			}

		}

	}

}
