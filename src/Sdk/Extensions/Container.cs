using Autofac;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;

namespace Plugin.Sdk.Extensions.Container
{
    /// <summary>
    /// Steps of the plug-in's start chain once the container is built.
    /// </summary>
    public static class ContainerExtensions
    {
        public static IContainer SetContainerToLocator(this IContainer container, Action<IContainer> action)
        {
            action(container);
            return container;
        }

        /// <summary>
        /// This plug-in has no reactive lifetime scope to set.
        /// </summary>
        public static IContainer SetReactiveLifetimeScope(this IContainer container)
        {
            return container;
        }

        /// <summary>
        /// Creates every registered component whose class is marked [Precreation].
        /// </summary>
        public static IContainer CreateAllWithPrecreationAttribute(this IContainer container)
        {
            var registrations = container.ComponentRegistry.Registrations
                .Where(item => item.Activator.LimitType.GetCustomAttribute<PrecreationAttribute>() != null)
                .ToList();
            foreach (var registration in registrations)
            {
                container.ResolveService(registration.Services.First());
            }

            return container;
        }

        public static IContainer RunPlugin(
            this IContainer container,
            IFrontPlugin frontPlugin,
            CompositeDisposable subscription)
        {
            frontPlugin.Run(container, subscription);
            return container;
        }
    }
}
