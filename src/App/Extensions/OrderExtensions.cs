using Resto.Front.Api;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Extensions;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.App.Extensions
{
	/// <summary>
	/// Расширения для классов заказов.
	/// </summary>
	public static class OrderExtensions
	{
		/// <summary>
		/// Установить статус позиций заказа на кухонном экране, при условии, что статус ниже заданного статуса.
		/// </summary>
		/// <param name="order">Заказ.</param>
		/// <param name="operationService">Сервис операций.</param>
		/// <param name="logger">Логгер.</param>
		public static void SetKitchenScreenStatus(
			this IOrder order,
			ILogger logger,
			IOperationService operationService,
			KitchenOrderItemProcessingStatus status)
		{
			if (order == null)
			{
				throw new ArgumentNullException(nameof(order));
			}

			// A missing kitchen order is logged as a warning and not treated as an error, so the
			// order is simply left as it is.
			var kitchenOrder = GetKitchenVersion(order, operationService);
			if (kitchenOrder == null)
			{
				logger.Warning("Заказ {OrderNum}:{OrderId} не найден на кухонном экране.", order.Number, order.Id);
				return;
			}

			// Only modifiers that are not deleted, are marked separate and sit below the target
			// status are passed along with the items; a kitchen item that is neither a product nor
			// a compound throws NotSupportedException.
			var modifierItems = kitchenOrder.Items
				.SelectMany(
					item =>
						item switch
						{
							IKitchenOrderProductItem productItem => productItem.Modifiers,
							IKitchenOrderCompoundItem compoundItem =>
								(compoundItem.CommonModifiers ?? new List<IKitchenOrderModifierItem>())
								.Concat(compoundItem.PrimaryComponent?.Modifiers ?? new List<IKitchenOrderModifierItem>())
								.Concat(compoundItem.SecondaryComponent?.Modifiers ?? new List<IKitchenOrderModifierItem>()),
							_ => throw new NotSupportedException()
						})
				.Where(item => !item.Deleted)
				.Where(item => item.IsSeparate)
				.Where(item => item.ProcessingStatus < status)
				.ToList();

			// Items already at or above the target status are skipped, so calling again with the
			// same status changes nothing.
			var itemsToChange = kitchenOrder.Items
				.Where(item => !item.Deleted)
				.Where(item => item.ProcessingStatus < status)
				.ToList();

			if (itemsToChange.Any())
			{
				// The kitchen order is fetched again right before the change, so the operation
				// gets the latest version rather than the one the lists were built from.
				kitchenOrder = GetKitchenVersion(order, operationService);
				operationService.ChangeKitchenOrderItemsProcessingStatus(kitchenOrder, itemsToChange, modifierItems, status);
				logger.Information(
					"Заказу {OrderNum}:{OrderId} был назначен статус {Status} кухонного экрана.",
					order.Number,
					order.Id,
					status.ToString());
			}
		}

		/// <summary>
		/// Провести заказ через готовку.
		/// </summary>
		/// <param name="order">Заказ.</param>
		/// <param name="operationService">Сервис операций.</param>
		/// <param name="logger">Логгер.</param>
		/// <param name="credentials">Учетные данные.</param>
		public static void DoCooking(
			this IOrder order,
			ILogger logger,
			IOperationService operationService,
			Resto.Front.Api.Data.Security.ICredentials credentials)
		{
			if (order == null)
			{
				throw new ArgumentNullException(nameof(order));
			}

			var unprintedItems = order.GetUnprintedItems(operationService);
			if (unprintedItems.Any())
			{
				try
				{
					// Printing takes the current version of the order; an order read earlier may
					// be stale by now.
					order = order.GetCurrentVersion(operationService);
					operationService.PrintOrderItems(order, unprintedItems, credentials);
				}
				catch (Resto.Front.Api.Exceptions.EntityNotFoundException)
				{
					// On EntityNotFoundException the unprinted list is rebuilt and printing is
					// retried once, with the order read before the failed call; a second failure
					// is not caught.
					unprintedItems = order.GetUnprintedItems(operationService);
					operationService.PrintOrderItems(order, unprintedItems, credentials);
				}
			}

			// Printing changes item statuses, so the order is reread before choosing items that
			// are ready for cooking.
			order = order.GetCurrentVersion(operationService);
			var toCookItems = order.GetReadyForCookingItems(operationService);
			if (toCookItems.Any())
			{
				order = order.GetCurrentVersion(operationService);
				operationService.StartProductsCooking(order, toCookItems, credentials);
				// Kitchen screen status is only raised to Processing1 when some items actually
				// started cooking in this call.
				order.SetKitchenScreenStatus(logger, operationService, KitchenOrderItemProcessingStatus.Processing1);
				logger.Information("Заказ {OrderNum}:{OrderId} переведен в готовку.", order.Number, order.Id);
			}
		}

		/// <summary>
		/// Провести заказ через обслуживание.
		/// </summary>
		/// <param name="order">Заказ.</param>
		/// <param name="operationService">Сервис операций.</param>
		/// <param name="logger">Логгер.</param>
		/// <param name="credentials">Учетные данные.</param>
		public static void DoServed(
			this IOrder order,
			ILogger logger,
			IOperationService operationService,
			Resto.Front.Api.Data.Security.ICredentials credentials)
		{
			// Items have to be printed and started cooking first, because only items in
			// CookingStarted are served below.
			order.DoCooking(logger, operationService, credentials);
			var cookingItems = order.GetCookingItems(operationService);
			foreach (var cookingItem in cookingItems)
			{
				// The order is reread before each serve, since every served item changes the
				// order.
				order = order.GetCurrentVersion(operationService);
				operationService.ServeOrderCookingItem(cookingItem, order, credentials);
			}

			order = order.GetCurrentVersion(operationService);
			// The kitchen screen is moved to Served even when no item was served in the loop.
			order.SetKitchenScreenStatus(logger, operationService, KitchenOrderItemProcessingStatus.Served);
		}

		/// <summary>
		/// Получить текущую версию заказа.
		/// </summary>
		/// <param name="order">Заказ.</param>
		/// <param name="operationService">Операционная служба.</param>
		/// <returns>Заказ.</returns>
		public static IOrder GetCurrentVersion(this IOrder order, IOperationService operationService)
		{
			// A null order gets looked up by Guid.Empty instead of throwing here.
			return operationService.GetOrderById(order?.Id ?? Guid.Empty);
		}

		/// <summary>
		/// Получить текущую версию заказа.
		/// </summary>
		/// <param name="order">Заказ.</param>
		/// <param name="operationService">Операционная служба.</param>
		/// <returns>Заказ.</returns>
		public static IDeliveryOrder GetCurrentVersion(this IDeliveryOrder order, IOperationService operationService)
		{
			return operationService.GetDeliveryOrderById(order?.Id ?? Guid.Empty);
		}

		/// <summary>
		/// Получить версию заказа для кухонного экрана.
		/// </summary>
		/// <param name="order">Заказ.</param>
		/// <param name="operationService">Операционная служба.</param>
		/// <returns>Заказ для кухонного экрана.</returns>
		private static IKitchenOrder GetKitchenVersion(this IOrder order, IOperationService operationService)
		{
			// Every kitchen order is scanned and the first one whose base order matches is
			// returned, or null when none matches.
			return operationService.GetKitchenOrders().FirstOrDefault(item => item.BaseOrderId.Equals(order.Id));
		}

		/// <summary>
		/// Получить позиции заказа ожидающие печати.
		/// </summary>
		/// <param name="order">Заказ.</param>
		/// <param name="operationService">Операционная служба.</param>
		/// <returns>Список позиций заказа ожидающих печати.</returns>
		private static List<IOrderCookingItem> GetUnprintedItems(this IOrder order, IOperationService operationService)
		{
			order = order.GetCurrentVersion(operationService);
			return order.Items
				.OfType<IOrderCookingItem>()
				.Where(item => item.Status == OrderItemStatus.Added)
				.Where(item => !item.Deleted)
				.ToList();
		}

		/// <summary>
		/// Получить позиции заказа, готовые для начала приготовления.
		/// </summary>
		/// <param name="order">Заказ.</param>
		/// <param name="operationService">Операционная служба.</param>
		/// <returns>Список позиций заказа для начала приготовления.</returns>
		private static List<IOrderCookingItem> GetReadyForCookingItems(this IOrder order, IOperationService operationService)
		{
			// Only items that are printed, not yet started, no further on than PrintedNotCooking
			// and not deleted are ready for cooking.
			order = order.GetCurrentVersion(operationService);
			return order.Items
				.OfType<IOrderCookingItem>()
				.Where(item => item.PrintTime.HasValue)
				.Where(item => !item.CookingStartTime.HasValue)
				.Where(item => item.Status <= OrderItemStatus.PrintedNotCooking)
				.Where(item => !item.Deleted)
				.ToList();
		}

		/// <summary>
		/// Получить позиции заказа, которые начинают готовиться.
		/// </summary>
		/// <param name="order">Заказ.</param>
		/// <param name="operationService">Операционная служба.</param>
		/// <returns>Список позиций заказа для приготовления.</returns>
		private static List<IOrderCookingItem> GetCookingItems(this IOrder order, IOperationService operationService)
		{
			order = order.GetCurrentVersion(operationService);
			return order.Items
				.OfType<IOrderCookingItem>()
				.Where(item => item.Status == OrderItemStatus.CookingStarted)
				.Where(item => !item.Deleted)
				.ToList();
		}
	}
}
