using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

using Plugin.App.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;

using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

using Serilog;

namespace Plugin.App.EventHandlers
{
	/// <summary>
	/// Обработчик событий для создания заказа.
	/// </summary>
	[Precreation]
	public sealed class CreateOrderHandler : IEventsHandler
	{
		#region Поля и свойства

		/// <summary>
		/// Подписка.
		/// </summary>
		private readonly IDisposable _subscription;

		/// <summary>
		/// Сервис уведомлений.
		/// </summary>
		private readonly INotificationService _notificationService;

		/// <summary>
		/// Сервис для выполнения тестовых скриптов.
		/// </summary>
		private readonly IOrderTestingScriptService _orderTestingScriptService;

		/// <summary>
		/// Логер.
		/// </summary>
		private readonly ILogger _logger;

		#endregion

		#region Конструктор

		/// <inheritdoc />
		public CreateOrderHandler(
			INotificationService notificationService,
			IOrderTestingScriptService orderTestingScriptService,
			ILogger logger)
		{
			_notificationService = notificationService;
			_orderTestingScriptService = orderTestingScriptService;
			_logger = logger;
			// Events other than Created are filtered out, so the script runs once per new order
			// and not on every change. Disposing the handler ends the subscription, and after that
			// no new order starts the script.
			_subscription = new CompositeDisposable
			{
				_notificationService.OrderChanged
					.Where(item => item.EventType == Resto.Front.Api.Data.Common.EntityEventType.Created)
					.Select(item => item.Entity)
					.Subscribe(OnOrderCreated)
			};
		}

		#endregion

		#region Методы

		/// <summary>
		/// После создания заказа выполнить тестовый скрипт.
		/// </summary>
		/// <param name="order">Заказ.</param>
		private void OnOrderCreated(
			IOrder order)
		{
			// The script runs on a pool thread so the notification callback returns at once
			// instead of waiting out the delay.
			Task.Run(() =>
			{
				try
				{
					// Waits 15 seconds after creation before the script starts working with the
					// order.
					Thread.Sleep(TimeSpan.FromSeconds(15));
					_orderTestingScriptService.StartTestingScript(order);
				}
				catch (Exception exc)
				{
					// Exceptions are logged and swallowed here; otherwise they would go unobserved
					// inside the task.
					_logger.Error(exc, exc.Message);
				}
			});
		}

		/// <inheritdoc />
		public void Dispose()
		{
			_subscription.Dispose();
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
