// Stand-in for the host's API (Resto.Front.Api), written from the plug-in's calls.
using System;

namespace Resto.Front.Api.Data.Organization
{
    public interface IUser
    {
        Guid Id { get; }

        string Name { get; }

        UserType Type { get; }
    }

    public enum UserType
    {
        EMPLOYEE,
        COURIER
    }

    public interface IOrderType
    {
        OrderServiceTypes OrderServiceType { get; }
    }

    public enum OrderServiceTypes
    {
        DeliveryPickUp,
        DeliveryByCourier
    }
}
