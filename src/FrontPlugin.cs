/*
 * Hooks given to the SDK: no extra log tags, one registration, and empty run and stop steps.
 */
using Autofac;
using LazyCache;
using Plugin.Sdk.Interfaces;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Plugin
{
    public class FrontPlugin : IFrontPlugin
    {
        public Dictionary<string, string> GetTags(IComponentContext context)
        {
            return new Dictionary<string, string> { };
        }

        public void Configuration(ContainerBuilder builder)
        {
            // A single shared CachingService, so values cached by OrderStatusService, such as the
            // courier, live as long as the container.
            builder
                .Register((context) => new CachingService())
                .As<IAppCache>()
                .SingleInstance();
        }

        public void Run(IContainer container, CompositeDisposable subscription)
        {
        }

        public void Stop(IContainer container)
        {
        }
    }
}
