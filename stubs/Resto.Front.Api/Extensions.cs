// Stand-in for the host's API (Resto.Front.Api), written from the plug-in's calls.
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Exceptions;
using System;

namespace Resto.Front.Api.Extensions
{
    public static class OperationServiceExtensions
    {
        /// <summary>
        /// The delivery with this id; an order that is no delivery is not found.
        /// </summary>
        public static IDeliveryOrder GetDeliveryOrderById(this IOperationService operationService, Guid orderId)
        {
            return operationService.GetOrderById(orderId) as IDeliveryOrder
                ?? throw new EntityNotFoundException($"Delivery {orderId} not found.");
        }
    }
}
