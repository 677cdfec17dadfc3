// Replaces the Entitas library (0.31 API): the code generator attributes the components carry.
using System;

namespace Entitas.CodeGenerator
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
    public class PoolAttribute : Attribute
    {
        public readonly string poolName;

        public PoolAttribute(string poolName)
        {
            this.poolName = poolName;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public class SingleEntityAttribute : Attribute
    {
    }
}
