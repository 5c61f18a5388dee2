/*
 * Data contracts returned for a tour code. TourDescription holds one tour's route, check-in,
 * hotel, price and ticket availability, the same tour fields that Order carries but without the
 * order id, contact data, processed flag and head counts. It nests RequestInfo, where the head
 * counts live together with the search criteria: ranges as pairs of nullable minimum and maximum
 * values and multi-choice criteria as string arrays.
 */
using System;
using System.Runtime.Serialization;

namespace AlmeVo.ClientLib
{
    /// <summary>
    /// Тур и запрос клиента, по которому он найден.
    /// </summary>
    [DataContract]
    public class TourDescription
    {
        /// <summary>
        /// Null when the sender omits it, since the DataContractSerializer leaves missing members
        /// at their default.
        /// </summary>
        [DataMember] public RequestInfo RequestInfo { get; set; }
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
        [DataMember] public int? HotelIsInStop { get; set; }
        /// <summary>
        /// Nullable here, so a tour can leave it unknown, while RequestInfo uses a plain bool that
        /// reads as false when the member is absent.
        /// </summary>
        [DataMember] public bool? TicketsIncluded { get; set; }
        [DataMember] public int? HasEconomTicketsDpt { get; set; }
        [DataMember] public int? HasEconomTicketsRtn { get; set; }
        [DataMember] public int? HasBusinessTicketsDpt { get; set; }
        [DataMember] public int? HasBusinessTicketsRtn { get; set; }
    }

    /// <summary>
    /// Запрос клиента.
    /// </summary>
    [DataContract]
    public class RequestInfo
    {
        [DataMember] public string CityFrom { get; set; }
        [DataMember] public string CountryTo { get; set; }
        [DataMember] public int Adults { get; set; }
        [DataMember] public int Kids { get; set; }
        [DataMember] public DateTime DateFrom { get; set; }
        [DataMember] public DateTime DateTo { get; set; }
        /// <summary>
        /// Each bound is null when the sender leaves it out; the tests expect a missing NightsMax
        /// to arrive as null while NightsMin is set.
        /// </summary>
        [DataMember] public int? NightsMin { get; set; }
        [DataMember] public int? NightsMax { get; set; }
        [DataMember] public decimal? PriceMin { get; set; }
        [DataMember] public decimal? PriceMax { get; set; }
        [DataMember] public string CurrencyName { get; set; }
        /// <summary>
        /// These arrays arrive as null, not empty, when the sender omits them, so check for null
        /// before iterating.
        /// </summary>
        [DataMember] public string[] Meals { get; set; }
        [DataMember] public string[] Stars { get; set; }
        [DataMember] public string[] Resorts { get; set; }
        [DataMember] public string[] Hotels { get; set; }
        [DataMember] public bool HotelIsNotInStop { get; set; }
        [DataMember] public bool TicketsIncluded { get; set; }
        [DataMember] public bool HasTickets { get; set; }
    }
}
