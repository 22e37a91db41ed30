using System;

namespace Common.Nexus
{
    /// <summary>Marks a plain data type that travels over the wire and in configs as it is.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum)]
    public sealed class DtoAttribute : Attribute
    {
    }
}
