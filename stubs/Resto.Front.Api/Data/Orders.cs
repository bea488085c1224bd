// Stand-in for the host's API (Resto.Front.Api), written from the plug-in's calls.
using Resto.Front.Api.Data.Organization;
using System;
using System.Collections.Generic;

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder
    {
        Guid Id { get; }

        int Number { get; }

        string Comment { get; }

        IReadOnlyList<IOrderCookingItem> Items { get; }
    }

    public interface IDeliveryOrder : IOrder
    {
        IOrderType OrderType { get; }

        IUser Courier { get; }
    }

    public interface IOrderCookingItem
    {
        OrderItemStatus Status { get; }

        bool Deleted { get; }

        DateTime? PrintTime { get; }

        DateTime? CookingStartTime { get; }
    }

    public enum OrderItemStatus
    {
        Added,
        PrintedNotCooking,
        CookingStarted,
        Served
    }

    /// <summary>
    /// A way to pay; the plug-in passes none and the host takes its own.
    /// </summary>
    public interface IPaymentType
    {
    }
}
