// Stand-in for the host program: it keeps orders, kitchen orders and staff in memory and serves the
// API's services to the plug-in over them.
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Text;

namespace FrontHost
{
    public sealed class Host : IOperationService, INotificationService, IPluginIntegrationService, ILog
    {
        private readonly object _sync = new object();
        private readonly List<Order> _orders = new List<Order>();
        private readonly List<KitchenOrder> _kitchenOrders = new List<KitchenOrder>();
        private readonly User[] _staff;
        private readonly string _configsDirectory;

        public Host(string configsDirectory, params User[] staff)
        {
            _configsDirectory = configsDirectory;
            _staff = staff;
        }

        public Subject<EntityChangedEventArgs<IOrder>> OrderChanged { get; } = new Subject<EntityChangedEventArgs<IOrder>>();

        IObservable<EntityChangedEventArgs<IOrder>> INotificationService.OrderChanged => OrderChanged;

        public List<string> LogLines { get; } = new List<string>();

        /// <summary>
        /// Hands this host's services to the plug-in.
        /// </summary>
        public void Attach()
        {
            PluginContext.Log = this;
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            PluginContext.Integration = this;
        }

        /// <summary>
        /// A hall, pickup or courier order of comma-separated items: "name+modifier" is a product,
        /// "a+m/b" a compound item of two halves.
        /// </summary>
        public Order CreateOrder(string kind, string items, string comment)
        {
            var order = kind switch
            {
                "hall" => new Order(),
                "pickup" => new DeliveryOrder { OrderType = new OrderType { OrderServiceType = OrderServiceTypes.DeliveryPickUp } },
                "courier" => new DeliveryOrder { OrderType = new OrderType { OrderServiceType = OrderServiceTypes.DeliveryByCourier } },
                _ => throw new ArgumentException($"Unknown order kind '{kind}': hall, pickup or courier.")
            };
            var names = items.Split(',', StringSplitOptions.RemoveEmptyEntries);
            order.Comment = comment;
            order.Items = names.Select(name => new OrderItem { Name = name }).ToList();
            var kitchenOrder = new KitchenOrder { BaseOrderId = order.Id, Items = names.Select(KitchenItemOf).ToList() };
            lock (_sync)
            {
                order.Number = _orders.Count + 1;
                _orders.Add(order);
                _kitchenOrders.Add(kitchenOrder);
                OrderChanged.OnNext(new EntityChangedEventArgs<IOrder>(EntityEventType.Created, order));
            }

            return order;
        }

        public string Show()
        {
            var text = new StringBuilder();
            lock (_sync)
            {
                foreach (var order in _orders)
                {
                    var delivery = order as DeliveryOrder;
                    text.AppendLine(
                        $"#{order.Number} {delivery?.OrderType.OrderServiceType.ToString() ?? "Hall"} {order.State}, " +
                        $"courier: {delivery?.Courier?.Name ?? "-"}, closed at: {delivery?.CloseTime}, comment: '{order.Comment}'");
                    foreach (OrderItem item in order.Items)
                    {
                        text.AppendLine($"  item {item.Name}: {item.Status}");
                    }

                    foreach (KitchenItem item in _kitchenOrders.First(kitchen => kitchen.BaseOrderId == order.Id).Items)
                    {
                        text.AppendLine($"  kitchen {item.Name}: {item.ProcessingStatus}");
                        var modifiers = item is KitchenCompoundItem compound
                            ? compound.CommonModifiers.Concat(compound.PrimaryComponent.Modifiers).Concat(compound.SecondaryComponent.Modifiers)
                            : ((KitchenProductItem)item).Modifiers;
                        foreach (KitchenModifier modifier in modifiers)
                        {
                            text.AppendLine($"    modifier {modifier.Name}: {modifier.ProcessingStatus}");
                        }
                    }
                }
            }

            return text.ToString();
        }

        public ICredentials AuthenticateByPin(string pin)
        {
            return new Credentials
            {
                User = _staff.FirstOrDefault(user => user.Pin == pin) ?? throw new UnauthorizedAccessException("No host user has this pin.")
            };
        }

        public IOrder GetOrderById(Guid orderId)
        {
            lock (_sync)
            {
                return _orders.FirstOrDefault(order => order.Id == orderId)
                    ?? throw new EntityNotFoundException($"Order {orderId} not found.");
            }
        }

        public IEnumerable<IKitchenOrder> GetKitchenOrders()
        {
            lock (_sync)
            {
                return _kitchenOrders.ToList();
            }
        }

        /// <summary>
        /// includeDeleted is ignored in this stub, which always returns every staff user. The host
        /// API leaves deleted users out unless it is true.
        /// </summary>
        public IEnumerable<IUser> GetUsers(bool includeDeleted)
        {
            return _staff;
        }

        public void PrintOrderItems(IOrder order, IEnumerable<IOrderCookingItem> items, ICredentials credentials)
        {
            ChangeItems(order, items, item =>
            {
                item.Status = OrderItemStatus.PrintedNotCooking;
                item.PrintTime = DateTime.Now;
            });
        }

        public void StartProductsCooking(IOrder order, IEnumerable<IOrderCookingItem> items, ICredentials credentials)
        {
            ChangeItems(order, items, item =>
            {
                item.Status = OrderItemStatus.CookingStarted;
                item.CookingStartTime = DateTime.Now;
            });
        }

        public void ServeOrderCookingItem(IOrderCookingItem item, IOrder order, ICredentials credentials)
        {
            ChangeItems(order, new[] { item }, own => own.Status = OrderItemStatus.Served);
        }

        public void ChangeKitchenOrderItemsProcessingStatus(
            IKitchenOrder kitchenOrder,
            IEnumerable<IKitchenOrderItem> items,
            IEnumerable<IKitchenOrderModifierItem> modifiers,
            KitchenOrderItemProcessingStatus status)
        {
            lock (_sync)
            {
                foreach (var item in items.Cast<KitchenItem>().Concat(modifiers.Cast<KitchenItem>()))
                {
                    item.ProcessingStatus = status;
                }
            }
        }

        public void PrepareDeliveryForSending(IDeliveryOrder order, ICredentials credentials, bool printBill)
        {
            Change(order, own => own.State = "Prepared");
        }

        public void ChangeDeliveryCourier(bool notifyCourier, IDeliveryOrder order, IUser courier, ICredentials credentials)
        {
            Change(order, own => ((DeliveryOrder)own).Courier = courier.Type == UserType.COURIER
                ? courier
                : throw new InvalidOperationException($"{courier.Name} is no courier."));
        }

        public void SendDelivery(IDeliveryOrder order, ICredentials credentials)
        {
            Change(order, own => own.State = ((DeliveryOrder)own).Courier != null
                ? "Sent"
                : throw new InvalidOperationException("The delivery has no courier."));
        }

        public void SetDeliveryDelivered(IDeliveryOrder order, ICredentials credentials)
        {
            Change(order, own => own.State = "Delivered");
        }

        public void PayOrder(IOrder order, bool printCheque, ICredentials credentials, IPaymentType paymentType)
        {
            Change(order, own => own.State = "Closed");
        }

        public void SetDeliveryCloseTime(DateTime closeTime, IDeliveryOrder order, ICredentials credentials)
        {
            Change(order, own => ((DeliveryOrder)own).CloseTime = closeTime);
        }

        public void ChangeDeliveryComment(string comment, IDeliveryOrder order, ICredentials credentials)
        {
            Change(order, own => own.Comment = comment);
        }

        public string GetConfigsDirectoryPath()
        {
            return _configsDirectory;
        }

        public void Info(string message)
        {
            Write("INFO", message);
        }

        public void Warn(string message)
        {
            Write("WARN", message);
        }

        public void Error(string message, Exception exception)
        {
            Write("ERROR", exception == null ? message : $"{message} ({exception.GetBaseException().Message})");
        }

        private void Write(string level, string message)
        {
            var line = $"{DateTime.Now:HH:mm:ss} [{level}] {message}";
            lock (LogLines)
            {
                LogLines.Add(line);
            }

            Console.WriteLine(line);
        }

        private static KitchenItem KitchenItemOf(string name)
        {
            var halves = name.Split('/').Select(ComponentOf).ToList();
            return halves.Count == 1
                ? new KitchenProductItem { Name = halves[0].Name, Modifiers = halves[0].Modifiers }
                : new KitchenCompoundItem { Name = name, PrimaryComponent = halves[0], SecondaryComponent = halves[1] };
        }

        private static KitchenComponent ComponentOf(string text)
        {
            var parts = text.Split('+');
            return new KitchenComponent
            {
                Name = parts[0],
                Modifiers = parts.Skip(1).Select(modifier => new KitchenModifier { Name = modifier }).ToList()
            };
        }

        /// <summary>
        /// Changes the host's order under the lock and tells the plug-in.
        /// </summary>
        private void Change(IOrder order, Action<Order> change)
        {
            lock (_sync)
            {
                var own = (Order)GetOrderById(order.Id);
                change(own);
                OrderChanged.OnNext(new EntityChangedEventArgs<IOrder>(EntityEventType.Updated, own));
            }
        }

        private void ChangeItems(IOrder order, IEnumerable<IOrderCookingItem> items, Action<OrderItem> change)
        {
            Change(order, own =>
            {
                var ownItems = items.Cast<OrderItem>().ToList();
                if (ownItems.Except(own.Items).Any())
                {
                    throw new EntityNotFoundException($"An item is not in order {own.Number}.");
                }

                ownItems.ForEach(change);
            });
        }
    }
}
