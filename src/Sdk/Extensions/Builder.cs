using Autofac;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reflection;

namespace Plugin.Sdk.Extensions.Builder
{
    /// <summary>
    /// Registrations of the plug-in's start chain.
    /// </summary>
    public static class ContainerBuilderExtensions
    {
        /// <summary>
        /// The host's services, and the credentials of the host user whose pin the plug-in holds.
        /// </summary>
        public static ContainerBuilder AddIiko(this ContainerBuilder builder)
        {
            builder.RegisterInstance(PluginContext.Operations).As<IOperationService>();
            builder.RegisterInstance(PluginContext.Notifications).As<INotificationService>();
            builder.RegisterInstance(PluginContext.Integration).As<IPluginIntegrationService>();
            builder
                .Register(context => context.Resolve<IOperationService>()
                    .AuthenticateByPin(context.Resolve<IGeneralConstantsService>().IikoUserPin))
                .As<ICredentials>()
                .SingleInstance();
            return builder;
        }

        /// <summary>
        /// One logger, tagged with the plug-in's tags, that writes to the host log; it is also the
        /// static Serilog logger.
        /// </summary>
        public static ContainerBuilder AddLogger(
            this ContainerBuilder builder,
            Func<LoggerConfiguration> factory,
            Func<IComponentContext, Dictionary<string, string>> getTags)
        {
            builder
                .Register(context =>
                {
                    var configuration = factory();
                    foreach (var tag in getTags(context))
                    {
                        configuration.Enrich.WithProperty(tag.Key, tag.Value);
                    }

                    return Log.Logger = configuration.WriteTo.Sink(new HostLogSink(PluginContext.Log)).CreateLogger();
                })
                .As<ILogger>()
                .SingleInstance();
            return builder;
        }

        /// <summary>
        /// Each events handler of the assembly, once; the subscription disposes it on stop.
        /// </summary>
        public static ContainerBuilder AddAndRegisterHandlers(
            this ContainerBuilder builder,
            Assembly assembly,
            CompositeDisposable subscription)
        {
            builder
                .RegisterAssemblyTypes(assembly)
                .AssignableTo<IEventsHandler>()
                .AsSelf()
                .AsImplementedInterfaces()
                .SingleInstance()
                .OnActivated(args => subscription.Add((IDisposable)args.Instance));
            return builder;
        }

        public static ContainerBuilder AddGeneralConstantsService<T>(this ContainerBuilder builder)
            where T : IGeneralConstantsService
        {
            builder.RegisterType<T>().As<IGeneralConstantsService>().SingleInstance();
            return builder;
        }

        /// <summary>
        /// The assembly's service classes, as themselves and their interfaces.
        /// </summary>
        public static ContainerBuilder RegisterServices(this ContainerBuilder builder, Assembly assembly)
        {
            builder
                .RegisterAssemblyTypes(assembly)
                .Where(type => type.Name.EndsWith("Service"))
                .AsSelf()
                .AsImplementedInterfaces();
            return builder;
        }

        public static ContainerBuilder AddPluginConfigurations(this ContainerBuilder builder, Interfaces.IFrontPlugin frontPlugin)
        {
            frontPlugin.Configuration(builder);
            return builder;
        }

        // This plug-in has no workers, payment processors or cheque-task processors, so the next
        // three register nothing.
        public static ContainerBuilder AddAndRegisterWorkers(
            this ContainerBuilder builder,
            Assembly assembly,
            CompositeDisposable subscription)
        {
            return builder;
        }

        public static ContainerBuilder AddAndRegisterPaymentProcessors(
            this ContainerBuilder builder,
            Assembly assembly,
            CompositeDisposable subscription)
        {
            return builder;
        }

        public static ContainerBuilder AddAndRegisterChequeTaskProcessor(
            this ContainerBuilder builder,
            Assembly assembly,
            CompositeDisposable subscription)
        {
            return builder;
        }
    }

    /// <summary>
    /// Writes each log event to the host log at its level.
    /// </summary>
    public sealed class HostLogSink : ILogEventSink
    {
        private readonly ILog _log;

        public HostLogSink(ILog log)
        {
            _log = log;
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage();
            if (logEvent.Level >= LogEventLevel.Error)
            {
                _log.Error(message, logEvent.Exception);
            }
            else if (logEvent.Level == LogEventLevel.Warning)
            {
                _log.Warn(message);
            }
            else
            {
                _log.Info(message);
            }
        }
    }
}
