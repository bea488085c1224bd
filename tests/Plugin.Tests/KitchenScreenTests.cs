/*
 * Checks the order extension that sets a kitchen-screen processing status. The status must reach
 * every kitchen item and all of a compound item's common and component modifiers. A product's
 * modifiers change only when they are separate and not deleted. An order that has no kitchen order
 * only produces a warning.
 */
using FrontHost;
using Plugin.App.Extensions;
using Resto.Front.Api.Data.Kitchen;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// Job 6: the kitchen screen status of items and their separate modifiers.
    /// </summary>
    public class KitchenScreenTests
    {
        [Fact]
        public void SetKitchenScreenStatus_RaisesItemsAndTheirSeparateModifiers()
        {
            var host = Hosts.New();
            // From this item text the host makes a compound item first and a product item second,
            // as the casts below require.
            var order = host.CreateOrder("hall", "pizza+cheese/pasta+basil,soup+bread+salt+ice", string.Empty);
            var kitchenItems = host.GetKitchenOrders().Single().Items;
            var compound = (KitchenCompoundItem)kitchenItems[0];
            compound.CommonModifiers = new List<KitchenModifier> { new KitchenModifier { Name = "sauce" } };
            var product = (KitchenProductItem)kitchenItems[1];
            ((KitchenModifier)product.Modifiers[1]).IsSeparate = false;
            ((KitchenModifier)product.Modifiers[2]).Deleted = true;

            // Of the product's three modifiers, only the first is still separate and not deleted.
            // So it alone moves to Processing1, and the other two stay Idle.
            order.SetKitchenScreenStatus(Hosts.Logger(host), host, KitchenOrderItemProcessingStatus.Processing1);

            var processing = KitchenOrderItemProcessingStatus.Processing1;
            Assert.All(kitchenItems, item => Assert.Equal(processing, item.ProcessingStatus));
            Assert.All(
                compound.CommonModifiers.Concat(compound.PrimaryComponent.Modifiers).Concat(compound.SecondaryComponent.Modifiers),
                modifier => Assert.Equal(processing, modifier.ProcessingStatus));
            Assert.Equal(
                new[] { processing, KitchenOrderItemProcessingStatus.Idle, KitchenOrderItemProcessingStatus.Idle },
                product.Modifiers.Select(modifier => modifier.ProcessingStatus));
        }

        [Fact]
        public void SetKitchenScreenStatus_WithoutAKitchenOrder_Warns()
        {
            var host = Hosts.New();
            // This order is built directly rather than created through the host, so the host has
            // no kitchen order for it.
            var order = new Order { Number = 7 };

            order.SetKitchenScreenStatus(Hosts.Logger(host), host, KitchenOrderItemProcessingStatus.Served);

            Assert.Single(Hosts.Lines(host, $"[WARN] Заказ 7:{order.Id} не найден на кухонном экране."));
        }
    }
}
