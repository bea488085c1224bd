using FrontHost;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Plugin.App.Services;
using Plugin.Sdk.Extensions.Builder;
using Resto.Front.Api.Data.Organization;
using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// The scripts wait 15 and 40 seconds between steps, so the long tests run side by side.
[assembly: CollectionBehavior(MaxParallelThreads = 4)]

namespace Plugin.Tests
{
    /// <summary>
    /// Stand-in hosts, and the plug-in's services joined over them as its container joins them.
    /// </summary>
    internal static class Hosts
    {
        public static Host New(bool withCourier = true, string cashierPin = null)
        {
            var staff = new[]
            {
                new User { Name = "Cashier", Type = UserType.EMPLOYEE, Pin = cashierPin ?? new GeneralConstantsService().IikoUserPin },
                new User { Name = "Courier", Type = UserType.COURIER }
            };
            var configs = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(configs);
            return new Host(configs, withCourier ? staff : staff.Take(1).ToArray());
        }

        public static ILogger Logger(Host host)
        {
            return new LoggerConfiguration().WriteTo.Sink(new HostLogSink(host)).CreateLogger();
        }

        public static OrderTestingScriptService ScriptService(Host host)
        {
            var logger = Logger(host);
            var credentials = host.AuthenticateByPin(new GeneralConstantsService().IikoUserPin);
            return new OrderTestingScriptService(
                logger,
                host,
                new OrderStatusService(logger, credentials, Cache()),
                credentials);
        }

        /// <summary>
        /// A cache of its own: caches made with the default constructor share one store.
        /// </summary>
        public static IAppCache Cache()
        {
            return new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions())));
        }

        public static string[] Lines(Host host, string text)
        {
            lock (host.LogLines)
            {
                return host.LogLines.Where(line => line.Contains(text)).ToArray();
            }
        }

        /// <summary>
        /// Waits up to the given time for a log line with the text.
        /// </summary>
        public static void WaitFor(Host host, string text, int seconds)
        {
            var deadline = DateTime.Now.AddSeconds(seconds);
            while (Lines(host, text).Length == 0 && DateTime.Now < deadline)
            {
                Thread.Sleep(200);
            }

            Assert.NotEmpty(Lines(host, text));
        }
    }
}
