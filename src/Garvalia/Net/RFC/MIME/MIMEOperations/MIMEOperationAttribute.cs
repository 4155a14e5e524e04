using System;
using Garvalia.Operations;
namespace Garvalia.Net.RFC.MIME.MIMEOperations {
  /// <summary>
  /// An attribute on the custom MIME operation type. 
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class MIMEOperationAttribute: CustomOperationAttribute {
    /// <summary>
    /// Constructs MIMEOperationAttribute.
    /// </summary>
    /// <param name="operationTypes">the operation type.</param>
    [CLSCompliant(false)]
    public MIMEOperationAttribute(params Type[] operationTypes): base(operationTypes){
    }
    /// <summary>
    /// Constructs MIMEOperationAttribute.
    /// </summary>
    /// <param name="operationTypes">the operation type.</param>
    [CLSCompliant(true)]
    public MIMEOperationAttribute(string operationTypes): base(operationTypes) {
    }
  }
}
