// Stand-in for the host's API (Resto.Front.Api), written from the plug-in's calls; the host sets PluginContext.
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using System;
using System.Collections.Generic;

namespace Resto.Front.Api
{
    /// <summary>
    /// A plug-in that the host creates on start and disposes on stop.
    /// </summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>
    /// The host's services for the plug-in.
    /// </summary>
    public static class PluginContext
    {
        public static ILog Log { get; set; }

        public static IOperationService Operations { get; set; }

        public static INotificationService Notifications { get; set; }

        public static IPluginIntegrationService Integration { get; set; }
    }

    /// <summary>
    /// The host log.
    /// </summary>
    public interface ILog
    {
        void Info(string message);

        void Warn(string message);

        void Error(string message, Exception exception);
    }

    public interface IPluginIntegrationService
    {
        string GetConfigsDirectoryPath();
    }

    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
    }

    /// <summary>
    /// Reads and changes the host's orders, kitchen orders and staff; each change is made with the
    /// credentials of a host user.
    /// </summary>
    public interface IOperationService
    {
        ICredentials AuthenticateByPin(string pin);

        IOrder GetOrderById(Guid orderId);

        IEnumerable<IKitchenOrder> GetKitchenOrders();

        IEnumerable<IUser> GetUsers(bool includeDeleted);

        void PrintOrderItems(IOrder order, IEnumerable<IOrderCookingItem> items, ICredentials credentials);

        void StartProductsCooking(IOrder order, IEnumerable<IOrderCookingItem> items, ICredentials credentials);

        void ServeOrderCookingItem(IOrderCookingItem item, IOrder order, ICredentials credentials);

        void ChangeKitchenOrderItemsProcessingStatus(
            IKitchenOrder kitchenOrder,
            IEnumerable<IKitchenOrderItem> items,
            IEnumerable<IKitchenOrderModifierItem> modifiers,
            KitchenOrderItemProcessingStatus status);

        void PrepareDeliveryForSending(IDeliveryOrder order, ICredentials credentials, bool printBill);

        void ChangeDeliveryCourier(bool notifyCourier, IDeliveryOrder order, IUser courier, ICredentials credentials);

        void SendDelivery(IDeliveryOrder order, ICredentials credentials);

        void SetDeliveryDelivered(IDeliveryOrder order, ICredentials credentials);

        void PayOrder(IOrder order, bool printCheque, ICredentials credentials, IPaymentType paymentType);

        void SetDeliveryCloseTime(DateTime closeTime, IDeliveryOrder order, ICredentials credentials);

        void ChangeDeliveryComment(string comment, IDeliveryOrder order, ICredentials credentials);
    }
}
