/*
 * The host creates and disposes this plugin entry. The constructor builds the Autofac container
 * through the SDK's builder extensions and starts the plugin, and Dispose tears it down.
 * FrontPlugin supplies log tags, extra registrations and the run and stop hooks. _subscription is
 * passed to the registration steps and to RunPlugin so that Dispose can release it. A failure
 * while building is logged through PluginContext.Log and not rethrown.
 */
using Autofac;
using Autofac.Core.Lifetime;
using LazyCache;
using Plugin.App.Services;
using Plugin.Sdk.Extensions.Builder;
using Plugin.Sdk.Extensions.Container;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Extensions;
using Serilog;
using System;
using System.Reactive.Disposables;
using System.Reflection;
using System.Runtime.InteropServices;
using Plugin.Sdk.Wpf.Extensions;

namespace Plugin
{
    /// <summary>
    /// Same number as GeneralConstantsService.PluginLicense, written as a separate literal.
    /// </summary>
    [PluginLicenseModuleId(21016318)]
    public sealed class EntryPoint : IFrontPlugin
    {
        private readonly IContainer _container;
        private readonly Sdk.Interfaces.IFrontPlugin _frontPlugin;
        private readonly CompositeDisposable _subscription;

        public EntryPoint()
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                _subscription = new CompositeDisposable();

                _frontPlugin = new FrontPlugin();

                // The chain runs in order: registrations, Build, locator and lifetime setup,
                // pre-created instances, and finally RunPlugin with the same _frontPlugin and
                // _subscription.
                _container = new ContainerBuilder()
                    .AddIiko()
                    .AddLogger(() => new LoggerConfiguration(), _frontPlugin.GetTags)
                    .AddAndRegisterWorkers(assembly, _subscription)
                    .AddAndRegisterHandlers(assembly, _subscription)
                    .AddGeneralConstantsService<GeneralConstantsService>()
                    .AddAndRegisterPaymentProcessors(assembly, _subscription)
                    .AddAndRegisterChequeTaskProcessor(assembly, _subscription)
                    .RegisterScreens(assembly)
                    .RegisterServices(assembly)
                    .AddPluginConfigurations(_frontPlugin)
                    .Build()
                    .SetContainerToLocator(Sdk.Wpf.PluginContext.SetContainer)
                    .SetReactiveLifetimeScope()
                    .CreateAllWithPrecreationAttribute()
                    .RunPlugin(_frontPlugin, _subscription);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Runs three teardown steps, each in its own try so a failure in one does not skip the
        /// next: stop the plugin, dispose the container, then dispose the subscriptions. An
        /// InvalidComObjectException only logs a warning, and other exceptions are logged as
        /// errors.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _frontPlugin.Stop(_container);
            }
            catch (InvalidComObjectException e)
            {
                PluginContext.Log.Warn(e.Message);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            try
            {
                _container.Dispose();
            }
            catch (InvalidComObjectException e)
            {
                PluginContext.Log.Warn(e.Message);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            try
            {
                _subscription.Dispose();
            }
            catch (InvalidComObjectException e)
            {
                PluginContext.Log.Warn(e.Message);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Serilog is flushed after all teardown, so the final message goes through
            // PluginContext.Log instead.
            Serilog.Log.CloseAndFlush();

            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
