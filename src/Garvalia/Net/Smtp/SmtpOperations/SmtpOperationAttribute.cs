/*
 * Class attribute that names operation types, given either as Type objects or as a string.
 */
using System;

using Garvalia.Operations;

namespace Garvalia.Net.Smtp.SmtpOperations
{
	/// <summary>
	/// SmtpOperationAttribute の概要の説明です。
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class SmtpOperationAttribute : CustomOperationAttribute
	{
		[CLSCompliant(false)]
		public SmtpOperationAttribute(params System.Type[] operationTypes)
			: base(operationTypes)
		{
		}

		/// <summary>
		/// String form for languages that need CLS-compliant attribute arguments, since the Type
		/// array form is marked not compliant.
		/// </summary>
		[CLSCompliant(true)]
		public SmtpOperationAttribute(string operationTypes)
			: base(operationTypes)
		{
		}
	}
}
