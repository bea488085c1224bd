/*
 * Moves an order through the front-office statuses: cooking, served, sent with a courier,
 * delivered and closed. Each public method wraps its API calls in a try block, logs any exception
 * and returns true or false, so callers never see the exception. The delivery methods re-read the
 * order before every operation, because each earlier operation changes it. Sending uses a courier
 * cached in the shared IAppCache, which FindDeliveryCourier finds by trying courier users until
 * one can be assigned.
 */
using LazyCache;
using Plugin.App.Extensions;
using Plugin.App.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Extensions;
using Serilog;
using System;
using System.Linq;

namespace Plugin.App.Services
{
    public class OrderStatusService : IOrderStatusService
    {
        private readonly ILogger _logger;
        private readonly ICredentials _credentials;
        private readonly IAppCache _appCache;

        public OrderStatusService(
            ILogger logger,
            ICredentials credentials,
            IAppCache appCache)
        {
            _logger = logger;
            _credentials = credentials;
            _appCache = appCache;
        }

        /// <summary>
        /// Passes the order to the DoCooking extension with the stored credentials. Any failure is
        /// logged and becomes false.
        /// </summary>
        public bool TrySetCookingStatus(IOrder order, IOperationService operationService)
        {
            try
            {
                order.DoCooking(_logger, operationService, _credentials);
                
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, e.Message);

                return false;
            }
        }

        /// <summary>
        /// Works like TrySetCookingStatus, but through DoServed.
        /// </summary>
        public bool TrySetServedStatus(IOrder order, IOperationService operationService)
        {
            try
            {
                order.DoServed(_logger, operationService, _credentials);

                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, e.Message);

                return false;
            }
        }

        /// <summary>
        /// Runs four steps in order: prepare the delivery, get a courier, assign it if the order
        /// still has none, then send. A failure at any step skips the rest and returns false, and
        /// the earlier steps stay in place.
        /// </summary>
        public bool TrySetSendingStatus(
            IDeliveryOrder order,
            IOperationService operationService)
        {
            try
            {
                // Re-read so the operation sees the order as it is now and not as the caller's
                // snapshot.
                order = order.GetCurrentVersion(operationService);

                operationService.PrepareDeliveryForSending(order, _credentials, false);

                // The courier is cached under one fixed key for the cache's lifetime, so every
                // later delivery reuses the first courier found; when none is found, the throw
                // leaves nothing cached. Finding one also assigns that courier to this order.
                var courier = _appCache.GetOrAdd("DefaultCourier", () => FindDeliveryCourier(order, operationService)
                    ?? throw new Exception("Для отправки доставки не был найден курьер."));

                order = order.GetCurrentVersion(operationService);

                // On the first call FindDeliveryCourier has already assigned the courier, so this
                // call is skipped. On later calls the cached courier is assigned here. An order
                // that already has a courier keeps it.
                if (order.Courier == null)
                {
                    operationService.ChangeDeliveryCourier(false, order, courier, _credentials);
                }

                order = order.GetCurrentVersion(operationService);

                operationService.SendDelivery(order, _credentials);

                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, e.Message);

                return false;
            }
        }

        /// <summary>
        /// Re-reads the delivery and marks it delivered in one API call. Errors are logged and
        /// reported as false.
        /// </summary>
        public bool TrySetDeliveredStatus(IDeliveryOrder order, IOperationService operationService)
        {
            try
            {
                order = order.GetCurrentVersion(operationService);

                operationService.SetDeliveryDelivered(order, _credentials);

                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, e.Message);

                return false;
            }
        }

        public bool TrySetClosedStatus(IDeliveryOrder order, IOperationService operationService)
        {
            try
            {
                order = order.GetCurrentVersion(operationService);

                operationService.PayOrder(order, false, _credentials, null);

                // Only courier deliveries get a close time, set to local DateTime.Now after
                // payment. The type is read from the version taken before paying.
                if (order.OrderType?.OrderServiceType == OrderServiceTypes.DeliveryByCourier)
                {
                    order = order.GetCurrentVersion(operationService);

                    operationService.SetDeliveryCloseTime(DateTime.Now, order, _credentials);
                }

                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, e.Message);

                return false;
            }
        }

        /// <summary>
        /// Tries each courier-type user in the order GetUsers returns them. The first one that
        /// ChangeDeliveryCourier accepts is returned and stays assigned to the order. A user whose
        /// assignment throws is logged and skipped. If there are no courier users, or every attempt
        /// fails, it returns null, which makes TrySetSendingStatus throw and cache nothing.
        /// </summary>
        private IUser FindDeliveryCourier(IDeliveryOrder order, IOperationService operationService)
        {
            _logger.Information("Вызван метод поиска курьера в списке пользователей.");

            var users = operationService
                .GetUsers(false)
                .Where(item => item.Type == UserType.COURIER);

            foreach (var user in users)
            {
                try
                {
                    _logger.Information(
                        "Обрабатывается пользователь {Id} с именем {Name}.",
                        user.Id,
                        user.Name);

                    // Re-read on each attempt so every assignment works on the current version of
                    // the order.
                    order = order.GetCurrentVersion(operationService);

                    operationService.ChangeDeliveryCourier(false, order, user, _credentials);

                    _logger.Information(
                        "Пользователь {Id} с именем {Name} определен как курьер.",
                        user.Id,
                        user.Name);

                    return user;
                }
                catch (Exception e)
                {
                    _logger.Error(e, e.Message);
                }
            }

            return null;
        }
    }
}
