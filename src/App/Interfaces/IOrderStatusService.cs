using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Interfaces
{
	/// <summary>
	/// Сервис статусов заказов.
	/// </summary>
	public interface IOrderStatusService
	{
		/// <summary>
		/// Если статус заказа меньше указанного статуса - установить статус указанный статус.
		/// </summary>
		/// <param name="order">Заказ.</param>
		/// <param name="operationService">Сервис операций.</param>
		bool TrySetCookingStatus(IOrder order, IOperationService operationService);

		/// <summary>
		/// Если статус заказа меньше указанного статуса - установить статус указанный статус.
		/// </summary>
		/// <param name="order">Заказ.</param>
		/// <param name="operationService">Сервис операций.</param>
		bool TrySetServedStatus(IOrder order, IOperationService operationService);

		/// <summary>
		/// Если статус заказа меньше указанного статуса - установить статус указанный статус.
		/// </summary>
		/// <param name="order">Заказ.</param>
		/// <param name="operationService">Сервис операций.</param>
		bool TrySetSendingStatus(IDeliveryOrder order, IOperationService operationService);

		/// <summary>
		/// Если статус заказа меньше указанного статуса - установить статус указанный статус.
		/// </summary>
		/// <param name="order">Заказ.</param>
		/// <param name="operationService">Сервис операций.</param>
		bool TrySetDeliveredStatus(IDeliveryOrder order, IOperationService operationService);

		/// <summary>
		/// Если статус заказа меньше указанного статуса - установить статус указанный статус.
		/// </summary>
		/// <param name="order">Заказ.</param>
		/// <param name="operationService">Сервис операций.</param>
		bool TrySetClosedStatus(IDeliveryOrder order, IOperationService operationService);
	}
}
