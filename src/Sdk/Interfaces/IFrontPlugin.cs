using Autofac;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Plugin.Sdk.Interfaces
{
    /// <summary>
    /// The plug-in's own hooks into the SDK's start and stop.
    /// </summary>
    public interface IFrontPlugin
    {
        Dictionary<string, string> GetTags(IComponentContext context);

        void Configuration(ContainerBuilder builder);

        void Run(IContainer container, CompositeDisposable subscription);

        void Stop(IContainer container);
    }
}
