/*
 * Service contract for logging in and out, listing orders by an optional date range, a text filter
 * and a show-hidden flag, hiding an order by id and looking up a tour by numeric code.
 */
using System;
using System.ServiceModel;

namespace AlmeVo.ClientLib
{
    /// <summary>
    /// Служба заказов туров.
    /// </summary>
    [ServiceContract]
    public interface IWatcherService
    {
        [OperationContract]
        void LogIn(string login, string password);

        [OperationContract]
        void LogOut();

        [OperationContract]
        OrderCollection GetOrders(DateTime? from, DateTime? to, string filter, bool showHidden);

        [OperationContract]
        TourDescription GetTourDescriptionByCode(int code);

        [OperationContract]
        void HideOrder(int orderId);
    }
}
