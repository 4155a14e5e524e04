using System;
using System.Xml;
using Garvalia.Operations;

namespace Garvalia.Operations {

	/// <summary>
	/// CustomOperationBase is base class for custom operation feature.
	/// </summary>
	public abstract class CustomOperationBase : IOperation, IXmlCommand, IDisposable {

		private object[] _Parameters = null;

		private object _Result = null;

		/// <summary>
		/// Inherit from interface IOperation.
		/// </summary>
		public abstract void Operate(IOperatable opr);

		/// <summary>
		/// Inherit from interface IOperation.
		/// </summary>
		void IOperation.Init() {
			// Init, SetParameter and GetResult are explicit IOperation members, reached only
			// through the interface; subclasses use Parameters, GetParameters and SetResult. Init
			// clears the last call's input and output.
			_Parameters = null;
			_Result = null;
		}

		/// <summary>
		/// Inherit from interface IOperation.
		/// </summary>
		void IOperation.SetParameter(params object[] parameters) {
			_Parameters = parameters;
		}

		protected object[] Parameters {
			get {
				return _Parameters;
			}
			set {
				_Parameters = value;
			}
		}

		/// <summary>
		/// Inherit from interface IOperation.
		/// </summary>
		object IOperation.GetResult() {
			return _Result;
		}

		/// <summary>
		/// Gets parameters.
		/// </summary>
		/// <returns>Parameters(Type:Object[]).</returns>
		protected object[] GetParameters() {
			return _Parameters;
		}

		/// <summary>
		/// Sets result for this operation.
		/// </summary>
		/// <param name="result">Result(Type:object)</param>
		protected void SetResult(object result) {
			// Unlike CompoundOperation.SetResult, a null here overwrites the earlier result.
			_Result = result;
		}

		public virtual void Dispose() {
		}

		/// <summary>
		/// Inherit from interface IXmlCommand.
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		bool IXmlCommand.CanParseXmlCommand(XmlNode node) {
			return ValidateXml(node);
		}

		/// <summary>
		/// Inherit from interface IXmlCommand.
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		protected virtual bool ValidateXml(XmlNode node) {
			// Returning false keeps OperateXmlCommand from picking this operation. Override it to
			// accept a command node.
			return false;
		}

		/// <summary>
		/// Inherit from interface IXmlCommand.
		/// </summary>
		/// <param name="node"></param>
		void IXmlCommand.ParseXmlCommand(XmlNode node) {
			// Called just before the manager runs the operation, so that settings can be loaded
			// from the node.
			InitFromXml(node);
		}

		/// <summary>
		/// Inherit from interface IXmlCommand.
		/// </summary>
		/// <param name="node"></param>
		protected virtual void InitFromXml(XmlNode node) {
		}

	}

}
