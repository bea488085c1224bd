/*
 * Treats an order's comment as a test command and runs the matching script. StartTestingScript
 * re-reads the order, trims and lowercases its comment, and looks it up in one of two tables:
 * delivery orders only in the delivery table, other orders only in the hall table. Scripts run
 * synchronously on the calling thread. StatusChangeScript takes a delivery through every status
 * via IOrderStatusService with 40-second pauses, then clears the comment. Any exception thrown by
 * a script is logged and not rethrown.
 */
using Plugin.App.Extensions;
using Plugin.App.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Extensions;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Plugin.App.Services
{
    public class OrderTestingScriptService : IOrderTestingScriptService
    {
        private readonly ILogger _logger;
        private readonly IOperationService _operationService;
        private readonly IOrderStatusService _orderStatusService;
        private readonly ICredentials _credentials;
        /// <summary>
        /// Keys are matched exactly, with the default ordinal comparer, against the trimmed and
        /// lowercased comment. So keys must be lowercase, and the % is a literal character, not a
        /// wildcard.
        /// </summary>
        private readonly Dictionary<string, Action<IOrder>> _orderScriptDict;
        private readonly Dictionary<string, Action<IDeliveryOrder>> _deliveryOrderScriptDict;

        public OrderTestingScriptService(
            ILogger logger,
            IOperationService operationService,
            IOrderStatusService orderStatusService,
            ICredentials credentials)
        {
            _logger = logger;
            _operationService = operationService;
            _orderStatusService = orderStatusService;
            _credentials = credentials;
            _orderScriptDict = new Dictionary<string, Action<IOrder>>
            {
                { "%_example_script", ExampleScript }
            };
            // Two keys map to the same script. For example, a comment of "  EvoTest " becomes
            // "evotest" and starts StatusChangeScript.
            _deliveryOrderScriptDict = new Dictionary<string, Action<IDeliveryOrder>>
            {
                { "%_example_script", ExampleScript },
                { "%_status_change_script", StatusChangeScript },
                { "evotest", StatusChangeScript }
            };
        }

        public void StartTestingScript(IOrder order)
        {
            // Re-read by id so the comment and type come from the current order and not from the
            // caller's copy.
            order = _operationService.GetOrderById(order.Id);
            
            // An order without a comment counts as an empty one; ToLower uses the current culture.
            var commentTrimToLower = order.Comment?.Trim().ToLower() ?? string.Empty;

            // A delivery order never falls back to the hall table, so a delivery whose command
            // appears only in _orderScriptDict runs nothing.
            if (order is IDeliveryOrder deliveryOrder)
            {
                if (_deliveryOrderScriptDict.TryGetValue(commentTrimToLower, out var scriptAction))
                {
                    _logger.Information(
                        "Заказ доставки {Number}:{Id}. Обнаружен тестовый сценарий для команды: {Command}",
                        order.Number,
                        order.Id,
                        commentTrimToLower);

                    // Exceptions are caught here, so a failing script never reaches the caller,
                    // and any steps it already completed remain.
                    try
                    {
                        scriptAction(deliveryOrder);
                    }
                    catch (Exception e)
                    {
                        _logger.Error(
                            e,
                            "Заказ доставки {Number}:{Id}. Тестовый сценарий завершился ошибкой: {Error}",
                            order.Number,
                            order.Id,
                            e.Message);
                    }
                }
                else
                {
                    _logger.Information(
                        "Заказ доставки {Number}:{Id}. Тестовый сценарий не обнаружен для команды: {Command}",
                        order.Number,
                        order.Id,
                        commentTrimToLower);

                    return;
                }
            }
            else if (_orderScriptDict.TryGetValue(commentTrimToLower, out var scriptAction))
            {
                _logger.Information(
                    "Заказ зала {Number}:{Id}. Обнаружен тестовый сценарий для команды: {Command}",
                    order.Number,
                    order.Id,
                    commentTrimToLower);

                try
                {
                    scriptAction(order);
                }
                catch (Exception e)
                {
                    _logger.Error(
                        e,
                        "Заказ зала {Number}:{Id}. Тестовый сценарий завершился ошибкой: {Error}",
                        order.Number,
                        order.Id,
                        e.Message);
                }
            }
            else
            {
                _logger.Information(
                    "Заказ зала {Number}:{Id}. Тестовый сценарий не обнаружен для команды: {Command}",
                    order.Number,
                    order.Id,
                    commentTrimToLower);
            }
        }

        private void ExampleScript(IOrder order)
        {
            _logger.Warning(
                "Заказ зала {Number}:{Id}. Запущен тестовый сценарий для примера.",
                order.Number,
                order.Id);
        }

        /// <summary>
        /// This overload is chosen by the delivery table's delegate type, and the hall table binds
        /// the IOrder one.
        /// </summary>
        private void ExampleScript(IDeliveryOrder deliveryOrder)
        {
            _logger.Warning(
                "Заказ доставки {Number}:{Id}. Запущен тестовый сценарий для примера.",
                deliveryOrder.Number,
                deliveryOrder.Id);
        }

        /// <summary>
        /// Runs cooking, then served, then for courier deliveries sending and delivered, then
        /// closing. It pauses 40 seconds before each step after the first: 160 seconds in all for a
        /// courier delivery, 80 otherwise. The Try* results are ignored, so a failed step is only
        /// logged by IOrderStatusService and the next step still runs.
        /// </summary>
        private void StatusChangeScript(IDeliveryOrder deliveryOrder)
        {
            _logger.Information(
                "Заказ доставки {Number}:{Id}. Запущен тестовый сценарий с проведением заказа по всем статусам.",
                deliveryOrder.Number,
                deliveryOrder.Id);
            _logger.Information(
                "Заказ доставки {Number}:{Id}. Оправка в готовку.",
                deliveryOrder.Number,
                deliveryOrder.Id);
            _orderStatusService.TrySetCookingStatus(deliveryOrder, _operationService);
            // Thread.Sleep blocks the calling thread for the whole pause.
            Thread.Sleep(TimeSpan.FromSeconds(40));
            _logger.Information(
                "Заказ доставки {Number}:{Id}. Помечаем заказ как приготовлен.",
                deliveryOrder.Number,
                deliveryOrder.Id);
            _orderStatusService.TrySetServedStatus(deliveryOrder, _operationService);

            // The order type is read from the snapshot passed in when the script started.
            if (deliveryOrder.OrderType?.OrderServiceType == OrderServiceTypes.DeliveryByCourier)
            {
                _logger.Information(
                    "Заказ доставки {Number}:{Id}. Задействуем ветку для доставки курьером (доставка/ доставлен).",
                    deliveryOrder.Number,
                    deliveryOrder.Id);
                Thread.Sleep(TimeSpan.FromSeconds(40));
                _logger.Information(
                    "Заказ доставки {Number}:{Id}. Отправляем доставку.",
                    deliveryOrder.Number,
                    deliveryOrder.Id);
                _orderStatusService.TrySetSendingStatus(deliveryOrder, _operationService);
                Thread.Sleep(TimeSpan.FromSeconds(40));
                _logger.Information(
                    "Заказ доставки {Number}:{Id}. Помечаем как доставленный.",
                    deliveryOrder.Number,
                    deliveryOrder.Id);
                _orderStatusService.TrySetDeliveredStatus(deliveryOrder, _operationService);
            }

            Thread.Sleep(TimeSpan.FromSeconds(40));
            _logger.Information(
                "Заказ доставки {Number}:{Id}. Закрываем заказ.",
                deliveryOrder.Number,
                deliveryOrder.Id);
            _orderStatusService.TrySetClosedStatus(deliveryOrder, _operationService);
            _logger.Information(
                "Заказ доставки {Number}:{Id}. Удяляем комментарий из заказа.",
                deliveryOrder.Number,
                deliveryOrder.Id);
            // Clearing the comment means a later StartTestingScript on this order finds an empty
            // command and runs nothing. The current version is fetched because the status steps
            // changed the order. An exception here propagates to StartTestingScript's catch.
            _operationService
                .ChangeDeliveryComment(
                    string.Empty,
                    deliveryOrder.GetCurrentVersion(_operationService),
                    _credentials);
            _logger.Warning(
                "Заказ доставки {Number}:{Id}. Тестовый сценарий с проведением заказа по всем статусам завершен.",
                deliveryOrder.Number,
                deliveryOrder.Id);
        }
    }
}
