using Autofac;
using System.Reflection;

namespace Plugin.Sdk.Wpf.Extensions
{
    public static class ScreenExtensions
    {
        /// <summary>
        /// This plug-in has no screens, so there is nothing to register.
        /// </summary>
        public static ContainerBuilder RegisterScreens(this ContainerBuilder builder, Assembly assembly)
        {
            return builder;
        }
    }
}
