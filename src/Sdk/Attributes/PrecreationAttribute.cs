using System;

namespace Plugin.Sdk.Attributes
{
    /// <summary>
    /// A component of this class is created as soon as the container is built.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PrecreationAttribute : Attribute
    {
    }
}
