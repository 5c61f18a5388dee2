/*
 * Data contract for one tour order as it is sent over WCF, with the tour's route, hotel, price and
 * ticket details copied flat next to the customer's contact data and the order's processed flag.
 * Two read-only properties have no DataMember attribute, so they are computed on the receiving
 * side for display and never serialized. OrderCollection is a plain list serialized with its items
 * named Order, and it adds lookup by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace AlmeVo.ClientLib
{
    /// <summary>
    /// Заказ тура.
    /// </summary>
    [DataContract]
    public class Order
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public DateTime CreateDate { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public string Phone { get; set; }
        [DataMember] public string Email { get; set; }
        [DataMember] public string UserComment { get; set; }
        [DataMember] public bool IsProcessed { get; set; }
        [DataMember] public string TourName { get; set; }
        [DataMember] public string TourUrl { get; set; }
        [DataMember] public string SourceName { get; set; }
        [DataMember] public string CityFrom { get; set; }
        [DataMember] public string CountryTo { get; set; }
        [DataMember] public string CityTo { get; set; }
        [DataMember] public DateTime CheckIn { get; set; }
        [DataMember] public int Nights { get; set; }
        [DataMember] public string Hotel { get; set; }
        [DataMember] public string HtPlace { get; set; }
        [DataMember] public string Room { get; set; }
        [DataMember] public string Meal { get; set; }
        [DataMember] public decimal Price { get; set; }
        [DataMember] public string Currency { get; set; }
        [DataMember] public int Adults { get; set; }
        [DataMember] public int Kids { get; set; }
        [DataMember] public int? HotelIsInStop { get; set; }
        [DataMember] public bool? TicketsIncluded { get; set; }
        [DataMember] public int? HasEconomTicketsDpt { get; set; }
        [DataMember] public int? HasEconomTicketsRtn { get; set; }
        [DataMember] public int? HasBusinessTicketsDpt { get; set; }
        [DataMember] public int? HasBusinessTicketsRtn { get; set; }

        // Номер заказа из пяти цифр, как в "Заказ #{0:00000}"
        public string IdStr
        {
            // The zeros pad to at least five digits: Id 42 gives "00042", while an Id of 100000 or
            // more keeps all its digits and so gives a longer string.
            get { return Id.ToString("00000"); }
        }

        // Дата создания для списка заказов
        public string CreateDateStr
        {
            // 24-hour clock; in a custom format the colon is replaced by the current culture's
            // time separator.
            get { return CreateDate.ToString("dd.MM.yyyy HH:mm"); }
        }
    }

    /// <summary>
    /// Список заказов.
    /// </summary>
    [CollectionDataContract(ItemName = "Order")]
    public class OrderCollection : List<Order>
    {
        public Order GetById(int id)
        {
            // Linear scan: with duplicate ids the earlier order in the list wins, and null comes
            // back when no order has this id.
            return this.FirstOrDefault(o => o.Id == id);
        }
    }
}
