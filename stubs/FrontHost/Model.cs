// Stand-in for the host program: the orders, kitchen orders and staff that it keeps in memory.
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using System;
using System.Collections.Generic;

namespace FrontHost
{
    public class Order : IOrder
    {
        public Guid Id { get; } = Guid.NewGuid();

        public int Number { get; set; }

        public string Comment { get; set; } = string.Empty;

        public IReadOnlyList<IOrderCookingItem> Items { get; set; } = new List<OrderItem>();

        public string State { get; set; } = "New";
    }

    public sealed class DeliveryOrder : Order, IDeliveryOrder
    {
        public IOrderType OrderType { get; set; }

        public IUser Courier { get; set; }

        public DateTime? CloseTime { get; set; }
    }

    public sealed class OrderType : IOrderType
    {
        public OrderServiceTypes OrderServiceType { get; set; }
    }

    public sealed class OrderItem : IOrderCookingItem
    {
        public string Name { get; set; }

        public OrderItemStatus Status { get; set; }

        public bool Deleted { get; set; }

        public DateTime? PrintTime { get; set; }

        public DateTime? CookingStartTime { get; set; }
    }

    public sealed class User : IUser
    {
        public Guid Id { get; } = Guid.NewGuid();

        public string Name { get; set; }

        public UserType Type { get; set; }

        public string Pin { get; set; }
    }

    public sealed class Credentials : ICredentials
    {
        public User User { get; set; }
    }

    public sealed class KitchenOrder : IKitchenOrder
    {
        public Guid BaseOrderId { get; set; }

        public IReadOnlyList<IKitchenOrderItem> Items { get; set; }
    }

    public abstract class KitchenItem : IKitchenOrderItem
    {
        public string Name { get; set; }

        public bool Deleted { get; set; }

        public KitchenOrderItemProcessingStatus ProcessingStatus { get; set; }
    }

    public sealed class KitchenProductItem : KitchenItem, IKitchenOrderProductItem
    {
        public IReadOnlyList<IKitchenOrderModifierItem> Modifiers { get; set; }
    }

    public sealed class KitchenCompoundItem : KitchenItem, IKitchenOrderCompoundItem
    {
        public IReadOnlyList<IKitchenOrderModifierItem> CommonModifiers { get; set; } = new List<KitchenModifier>();

        public IKitchenOrderCompoundItemComponent PrimaryComponent { get; set; }

        public IKitchenOrderCompoundItemComponent SecondaryComponent { get; set; }
    }

    public sealed class KitchenComponent : IKitchenOrderCompoundItemComponent
    {
        public string Name { get; set; }

        public IReadOnlyList<IKitchenOrderModifierItem> Modifiers { get; set; }
    }

    public sealed class KitchenModifier : KitchenItem, IKitchenOrderModifierItem
    {
        public bool IsSeparate { get; set; } = true;
    }
}
