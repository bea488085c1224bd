using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Interfaces
{
	/// <summary>
	/// Интерфейс сервиса для выполнения тестовыо скриптов.
	/// </summary>
	public interface IOrderTestingScriptService
	{
		/// <summary>
		/// Запустить тестовый скрипт, который доведет заказ до статуса "Закрыт".
		/// </summary>
		/// <param name="order">Заказ.</param>
		void StartTestingScript(IOrder order);
	}
}
