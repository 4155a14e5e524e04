/*
 * Attribute for classes that hands its operation types straight to CustomOperationAttribute,
 * either as Type values or as one string; only the string form is marked CLS-compliant.
 */
using System;

using Garvalia.Operations;

namespace Garvalia.Net.Pop3.Pop3Operations
{
	/// <summary>
	/// Pop3OperationAttribute の概要の説明です。
	/// </summary>
	
	[AttributeUsage( AttributeTargets.Class )]
	public class Pop3OperationAttribute : CustomOperationAttribute
	{
		#region Methods

		[CLSCompliant( false )]
		public Pop3OperationAttribute( params Type[] operationTypes )
			: base( operationTypes )
		{
		}

		[CLSCompliant( true )]
		public Pop3OperationAttribute( string operationTypes )
			: base( operationTypes )
		{
		}

		#endregion
	}
}
