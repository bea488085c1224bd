/*
 * Runs the scripts that a comment names straight through the script service, skipping the entry
 * point's wait. The example script only logs a warning, worded for a hall order or a delivery. The
 * status-change script takes a courier delivery through sending to closed, serves every item and
 * clears the comment. A missing courier is logged as an error and the script carries on.
 */
using FrontHost;
using Plugin.App.Services;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using System.Linq;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// Jobs 4 and 5: the scripts that a comment names.
    /// </summary>
    public class ScriptTests
    {
        [Fact]
        public void ExampleScript_LogsItsWarningForHallAndDeliveryOrders()
        {
            var host = Hosts.New();
            var hall = host.CreateOrder("hall", "soup", "%_example_script");
            // The courier delivery must get the delivery wording, and the hall order the hall
            // wording.
            var delivery = host.CreateOrder("courier", "soup", "%_example_script");

            // StartTestingScript returns only once the script has finished, so the assertions can
            // read its log right away.
            Hosts.ScriptService(host).StartTestingScript(hall);
            Hosts.ScriptService(host).StartTestingScript(delivery);

            Assert.Single(Hosts.Lines(host, $"[WARN] Заказ зала {hall.Number}:{hall.Id}. Запущен тестовый сценарий для примера."));
            Assert.Single(Hosts.Lines(host, $"[WARN] Заказ доставки {delivery.Number}:{delivery.Id}. Запущен тестовый сценарий для примера."));
        }

        [Fact]
        public void StatusChangeScript_DrivesACourierDeliveryToClosed()
        {
            var host = Hosts.New();
            // The comment EvoTest selects the status-change script; the failure test uses evotest,
            // so matching ignores case.
            var order = (DeliveryOrder)host.CreateOrder("courier", "soup+bread,pizza+cheese/pasta", "EvoTest");

            Hosts.ScriptService(host).StartTestingScript(order);

            Assert.Empty(Hosts.Lines(host, "[ERROR]"));
            Assert.Equal("Closed", order.State);
            Assert.Equal("Courier", order.Courier.Name);
            Assert.NotNull(order.CloseTime);
            Assert.Equal(string.Empty, order.Comment);
            Assert.All(order.Items, item => Assert.Equal(OrderItemStatus.Served, item.Status));
            // Show renders the host's kitchen state. The compound item and its modifier must end
            // Served, with no Processing1 or Idle status left anywhere.
            Assert.Contains("kitchen pizza+cheese/pasta: Served\n    modifier cheese: Served", host.Show());
            Assert.DoesNotContain("Processing1", host.Show());
            Assert.DoesNotContain("Idle", host.Show());
        }
    }

    /// <summary>
    /// A separate class is its own xUnit collection, so these slow script runs can go side by side
    /// with ScriptTests.
    /// </summary>
    public class ScriptStepFailureTests
    {
        [Fact]
        public void StatusChangeScript_WithNoCourier_LogsTheSendingErrorAndGoesOn()
        {
            // With no courier on staff, sending fails and logs an error, yet the order still
            // closes and its comment is cleared.
            var host = Hosts.New(withCourier: false);
            var order = (DeliveryOrder)host.CreateOrder("courier", "soup", "evotest");

            Hosts.ScriptService(host).StartTestingScript(order);

            Assert.Single(Hosts.Lines(host, "[ERROR] Для отправки доставки не был найден курьер."));
            Assert.Null(order.Courier);
            Assert.Equal("Closed", order.State);
            Assert.Equal(string.Empty, order.Comment);
        }

        [Fact]
        public void Sending_AfterACourierIsFound_IsNotLeftWithTheEarlierMiss()
        {
            var host = Hosts.New();
            var courier = (User)host.GetUsers(false).Single(user => user.Type == UserType.COURIER);
            // The only courier is made an employee for now, so the first sending finds no courier.
            courier.Type = UserType.EMPLOYEE;
            var credentials = host.AuthenticateByPin(new GeneralConstantsService().IikoUserPin);
            // One service with its own cache serves both orders. The second call must search again
            // rather than reuse the first miss.
            var service = new OrderStatusService(Hosts.Logger(host), credentials, Hosts.Cache());
            var first = (DeliveryOrder)host.CreateOrder("courier", "soup", null);
            var second = (DeliveryOrder)host.CreateOrder("courier", "soup", null);

            Assert.False(service.TrySetSendingStatus(first, host));
            // The courier type is restored before the second call, so that sending succeeds and
            // the order's state becomes Sent.
            courier.Type = UserType.COURIER;
            Assert.True(service.TrySetSendingStatus(second, host));
            Assert.Equal("Sent", second.State);
        }
    }
}
