/*
 * Marks a class with the operation types it supports, given either as Type objects or as one
 * string, both passed unchanged to CustomOperationAttribute.
 */
using System;
using Garvalia.Operations;

namespace Garvalia.Net.RFC.RFCOperations
{
    [AttributeUsage( AttributeTargets.Class )]
    public class RFCOperationAttribute
        : CustomOperationAttribute
    {
        [CLSCompliant( false )]
        public RFCOperationAttribute( params Type[] operationTypes )
            : base ( operationTypes )
        {
        }

        [CLSCompliant( true )]
        public RFCOperationAttribute( string operationTypes )
            : base ( operationTypes )
        {
        }
    }
}
