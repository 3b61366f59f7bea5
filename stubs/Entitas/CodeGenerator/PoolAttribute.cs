// Stand-in for the Entitas library (Entitas.CodeGenerator): the attribute that names the pool a
// generated component belongs to. Not Entitas's code.
using System;

namespace Entitas.CodeGenerator
{
    public class PoolAttribute : Attribute
    {
        public readonly string poolName;

        public PoolAttribute(string poolName)
        {
            this.poolName = poolName;
        }
    }
}
