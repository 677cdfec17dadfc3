// Replaces the Entitas library (0.31 API): the code generator attributes the components carry.
using System;

namespace Entitas.CodeGenerator
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
    public class PoolAttribute : Attribute
    {
        public PoolAttribute(string poolName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public class SingleEntityAttribute : Attribute
    {
    }
}
