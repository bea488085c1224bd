/*
 * Drives the plug-in's entry point against a host attached as the shared context. Constructing it
 * subscribes to the host's order stream, and disposing it ends the subscription and logs the stop.
 * A refused pin is logged, not thrown. Created orders are matched to scripts by their comment
 * after a wait.
 */
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// Jobs 1 to 3: the host creates and disposes the plug-in and raises order events. These tests
    /// share the host's static PluginContext, so they run one after another.
    /// </summary>
    public class EntryPointTests
    {
        [Fact]
        public void Start_BuildsTheChainAndListensToOrders()
        {
            var host = Hosts.New();
            // The host is attached before the entry point is constructed, because that is how the
            // entry point reaches this host.
            host.Attach();

            using (new EntryPoint())
            {
                Assert.True(host.OrderChanged.HasObservers);
                Assert.Empty(Hosts.Lines(host, "[ERROR]"));
            }
        }

        [Fact]
        public void Start_WithARefusedPin_IsLoggedAndDoesNotThrow()
        {
            // A cashier pin that differs from the plug-in's own pin makes authentication fail. The
            // start must then log the error, leave no subscription and still stop normally.
            var host = Hosts.New(cashierPin: "0000");
            host.Attach();

            new EntryPoint().Dispose();

            Assert.Contains(Hosts.Lines(host, "[ERROR]"), line => line.Contains("No host user has this pin"));
            Assert.False(host.OrderChanged.HasObservers);
            Assert.NotEmpty(Hosts.Lines(host, "Plugin stopped."));
        }

        [Fact]
        public void Stop_EndsTheSubscriptionAndLogs()
        {
            var host = Hosts.New();
            host.Attach();

            new EntryPoint().Dispose();

            Assert.False(host.OrderChanged.HasObservers);
            Assert.Empty(Hosts.Lines(host, "[ERROR]"));
            // The stop message must be the very last line, so disposal writes nothing after it.
            Assert.EndsWith("Plugin stopped.", host.LogLines[^1]);
        }

        [Fact]
        public void CreatedOrder_IsMatchedToAScriptAfterTheWait()
        {
            var host = Hosts.New();
            host.Attach();

            using (new EntryPoint())
            {
                // Four orders are created at once, so their script matching overlaps in time.
                var example = host.CreateOrder("hall", "soup", "%_example_script");
                var unknown = host.CreateOrder("hall", "soup", "unknown");
                var noComment = host.CreateOrder("hall", "soup", null);
                // Surrounding spaces and mixed case still match the example script, and a pickup
                // order gets the delivery wording.
                var delivery = host.CreateOrder("pickup", "tea", "  %_EXAMPLE_Script ");
                // Only Created starts a script: a change of the same order starts none.
                host.OrderChanged.OnNext(new EntityChangedEventArgs<IOrder>(EntityEventType.Updated, example));

                // The first wait is the longest because matching only begins after the plug-in's
                // delay. The later waits find lines already written by then.
                Hosts.WaitFor(host, $"{unknown.Id}. Тестовый сценарий не обнаружен для команды: \"unknown\"", 25);
                // A null comment is reported as an empty command.
                Hosts.WaitFor(host, $"{noComment.Id}. Тестовый сценарий не обнаружен для команды: \"\"", 5);
                Hosts.WaitFor(host, $"Заказ доставки {delivery.Number}:{delivery.Id}. Запущен тестовый сценарий для примера.", 5);
                Hosts.WaitFor(host, $"{example.Id}. Запущен", 5);
                // The extra second gives a second match for the example order time to appear if
                // the Updated event had caused one. Exactly one line is expected, and the unknown
                // command never matches.
                System.Threading.Thread.Sleep(1000);
                Assert.Single(Hosts.Lines(host, $"{example.Id}. Обнаружен"));
                Assert.Empty(Hosts.Lines(host, $"{unknown.Id}. Обнаружен"));
            }
        }
    }
}
