// Stand-in for the host's API (Resto.Front.Api), written from the plug-in's calls.
using System;
using System.Collections.Generic;

namespace Resto.Front.Api.Data.Kitchen
{
    /// <summary>
    /// An order as the kitchen screen shows it.
    /// </summary>
    public interface IKitchenOrder
    {
        Guid BaseOrderId { get; }

        IReadOnlyList<IKitchenOrderItem> Items { get; }
    }

    public interface IKitchenOrderItem
    {
        bool Deleted { get; }

        KitchenOrderItemProcessingStatus ProcessingStatus { get; }
    }

    public interface IKitchenOrderProductItem : IKitchenOrderItem
    {
        IReadOnlyList<IKitchenOrderModifierItem> Modifiers { get; }
    }

    /// <summary>
    /// An item of two halves, each with its own modifiers, and modifiers common to both.
    /// </summary>
    public interface IKitchenOrderCompoundItem : IKitchenOrderItem
    {
        IReadOnlyList<IKitchenOrderModifierItem> CommonModifiers { get; }

        IKitchenOrderCompoundItemComponent PrimaryComponent { get; }

        IKitchenOrderCompoundItemComponent SecondaryComponent { get; }
    }

    public interface IKitchenOrderCompoundItemComponent
    {
        IReadOnlyList<IKitchenOrderModifierItem> Modifiers { get; }
    }

    public interface IKitchenOrderModifierItem
    {
        bool Deleted { get; }

        bool IsSeparate { get; }

        KitchenOrderItemProcessingStatus ProcessingStatus { get; }
    }

    public enum KitchenOrderItemProcessingStatus
    {
        Idle,
        Processing1,
        Served
    }
}
