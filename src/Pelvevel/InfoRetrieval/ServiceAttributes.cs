/*
 * Declares two empty attribute classes, usable only inside this assembly, to mark service
 * contracts and their operations.
 */
using System;

namespace Pelvevel.InfoRetrieval
{
    internal class OperationContractAttribute : Attribute
    {
        public OperationContractAttribute()
        {
        }
    }

    internal class ServiceContractAttribute : Attribute
    {
        public ServiceContractAttribute()
        {
        }
    }
}
