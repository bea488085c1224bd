// Stand-in for the host's API (Resto.Front.Api), written from the plug-in's calls.
using System;

namespace Resto.Front.Api.Attributes
{
    /// <summary>
    /// The licence module that the plug-in belongs to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
            ModuleId = moduleId;
        }

        public int ModuleId { get; }
    }
}
