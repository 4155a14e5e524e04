using System;
using Garvalia.Operations;

namespace Garvalia.Operations {

	/// <summary>
	/// CustomOperationProxy attribute is attribute to put decorator on specific method to do aspect-oriented operation.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class CustomOperationProxyAttribute : Attribute {

		private ICustomOperationProxy _CustomOperationProxy = null;

		/// <summary>
		/// Initializes ProxyType with Type of proxy.
		/// Proxy type must implements interface IOperation as its first base type(inheriting from class implemting IOperation is ok).
		/// </summary>
		/// <param name="proxyType">Type of proxy.</param>
		public CustomOperationProxyAttribute(Type proxyType) {
			// A new proxy instance is made each time this attribute is built, which happens on
			// every GetCustomAttributes call. The proxy type needs a public parameterless
			// constructor.
			object proxyObject = Activator.CreateInstance(proxyType, null);
			if (proxyObject != null) {
				if (proxyObject is ICustomOperationProxy) {
					_CustomOperationProxy = (ICustomOperationProxy)proxyObject;
				}
				else {
					throw new ArgumentException(StringProvider.GetString("1040110015"));
				}
			}
			else {
				throw new GarvaliaException(StringProvider.GetString("1040110019"));
			}
		}

		/// <summary>
		/// Gets proxied custom operation.
		/// </summary>
		public ICustomOperationProxy CustomOperationProxy {
			get {
				return _CustomOperationProxy;
			}
		}

	}

}
