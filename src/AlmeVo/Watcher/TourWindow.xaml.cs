/*
 * Shows one found tour next to the search request that produced it, in a WPF window. The
 * constructor stores the tour, and Window_Loaded fills the controls in three passes: the request's
 * criteria (or placeholders when RequestInfo is null), then the tour's own fields and hotel image,
 * then the flight availability images or a no-flight-data message. Dates are formatted as
 * dd.MM.yyyy with the ru-RU culture. Hyperlink_RequestNavigate handles clicks on the tour link.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Globalization;
using AlmeVo.ClientLib;
using System.Windows.Controls;

namespace AlmeVo.Watcher
{
	/// <summary>
	/// Interaction logic for TourWindow.xaml
	/// </summary>
	public partial class TourWindow : Window
	{
		/// <summary>
		/// Set once in the constructor and only read afterwards; Window_Loaded dereferences it
		/// without a null check, so a null tour fails when the window loads.
		/// </summary>
		private TourDescription _td;

		public TourWindow(TourDescription td)
		{
			_td = td;
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The list boxes are cleared first because items are appended below, so if Loaded runs
			// again the lists are rebuilt rather than doubled.
			lbResorts.Items.Clear();
			lbHotels.Items.Clear();

			if (_td.RequestInfo != null)
			{
				var ri = _td.RequestInfo;

				lWay.Content = ri.CountryTo;
				lCityFrom.Content = ri.CityFrom;
				lTourists.Content = String.Format("{0} взр. + {1} дет.", ri.Adults, ri.Kids);
				// Joins the selected values with commas, e.g. ["A","B"] gives "A,B"; Aggregate
				// throws on an empty sequence, which is why the length is checked first.
				lMeals.Content = (ri.Meals != null && ri.Meals.Length > 0) ?
					ri.Meals.Aggregate((i, j) => i + "," + j) : "не выбрано";
				lTourDate.Content = String.Format("{0} - {1}",
					ri.DateFrom.ToString(@"dd.MM.yyyy", CultureInfo.GetCultureInfo("ru-RU")),
					ri.DateTo.ToString(@"dd.MM.yyyy", CultureInfo.GetCultureInfo("ru-RU")));
				// Each bound falls back to "--" when unset, e.g. NightsMin 7 and NightsMax null
				// show "7 - --".
				lNights.Content = String.Format("{0} - {1}",
					(ri.NightsMin.HasValue ? ri.NightsMin.Value.ToString() : "--"),
					(ri.NightsMax.HasValue ? ri.NightsMax.Value.ToString() : "--"));
				lPrice.Content = String.Format("{0} - {1} {2}",
					(ri.PriceMin.HasValue ? ri.PriceMin.Value.ToString() : "--"),
					(ri.PriceMax.HasValue ? ri.PriceMax.Value.ToString() : "--"), ri.CurrencyName);
				lStars.Content = (ri.Stars != null && ri.Stars.Length > 0) ?
					ri.Stars.Aggregate((i, j) => i + "," + j) : "не выбраны";
				// Adds one list entry per resort; a null or empty array shows a single placeholder
				// entry instead.
				if (ri.Resorts != null && ri.Resorts.Length > 0)
					foreach (string r in ri.Resorts)
						lbResorts.Items.Add(r);
				else
					lbResorts.Items.Add("не выбраны");
				if (ri.Hotels != null && ri.Hotels.Length > 0)
					foreach (string h in ri.Hotels)
						lbHotels.Items.Add(h);
				else
					lbHotels.Items.Add("не выбраны");
				// Each flag shows the yes text when set and the "doesn't matter" text when not, so
				// false means the criterion was not required rather than refused.
				lStops.Content = String.Format("есть места в отеле: {0}, перелёт включён: {1}, есть билеты: {2}",
					ri.HotelIsNotInStop ? "да" : "не важно",
					ri.TicketsIncluded ? "да" : "не важно",
					ri.HasTickets ? "да" : "не важно");
			}
			else
			{
				lWay.Content = "нет данных";
				lCityFrom.Content = "нет данных";
				lTourists.Content = "нет данных";
				lMeals.Content = "нет данных";
				lTourDate.Content = "нет данных";
				lNights.Content = "нет данных";
				lPrice.Content = "нет данных";
				lStars.Content = "нет данных";
				lbResorts.Items.Add("нет данных");
				lbHotels.Items.Add("нет данных");
				lStops.Content = "нет данных";
			}

			// With a URL, the hyperlink text is shown and its target is set; without one, the
			// plain label is shown in its place.
			if (!String.IsNullOrEmpty(_td.TourUrl))
			{
				hTourUrl.NavigateUri = new Uri(_td.TourUrl);
				tTourUrl.Visibility = Visibility.Visible;
				lTourUrl.Visibility = Visibility.Hidden;
			}
			else
			{
				tTourUrl.Visibility = Visibility.Hidden;
				lTourUrl.Visibility = Visibility.Visible;
			}
			lTourName.Content = _td.TourName;
			lTourSource.Content = _td.SourceName;
			lTourWay.Content = _td.CountryTo;
			lTourStartDate.Content = _td.CheckIn.ToString(@"dd.MM.yyyy", CultureInfo.GetCultureInfo("ru-RU"));
			lTourNights.Content = _td.Nights;
			lTourHotel.Content = _td.Hotel;
			lTourCityFrom.Content = _td.CityFrom;
			lTourResort.Content = _td.CityTo;
			lTourMeal.Content = _td.Meal;
			// The room text is HtPlace followed by a space and Room.
			lTourRoom.Content = _td.HtPlace.ToString() + " " + _td.Room;
			lTourPrice.Content = String.Format("{0} {1}", _td.Price, _td.Currency);
			// Picks the hotel image from the CyraRo assembly's resources: 0 gives hotel_yes, 1
			// gives hotel_no, and 2 or null give hotel_request. Any other value throws and leaves
			// the flight section unfilled.
			switch (_td.HotelIsInStop)
			{
				case 2: iHotel.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/hotel_request.png")); break;
				case 1: iHotel.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/hotel_no.png")); break;
				case 0: iHotel.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/hotel_yes.png")); break;
				case null: iHotel.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/hotel_request.png")); break;
				default: throw new InvalidOperationException("Wrong hotel stop value.");
			}
			// There are three outcomes. False hides the flight images and returns, true fills and
			// shows them and returns, and null falls through to the hiding code at the end of the
			// method.
			if (_td.TicketsIncluded.HasValue)
			{
				if (_td.TicketsIncluded == false)
				{
					lY.Content = "нет данных о перелётах";
					lC.Visibility = Visibility.Hidden;
					iDptFlightY.Visibility = Visibility.Hidden;
					iDptFlightC.Visibility = Visibility.Hidden;
					iRtnFlightY.Visibility = Visibility.Hidden;
					iRtnFlightC.Visibility = Visibility.Hidden;
					return;
				}
				lY.Content = "Y:";
				// Unlike the hotel switch, 1 maps to the yes image and 0 to the no image here.
				// Both 2 and null use the request image, and other values throw before any flight
				// image is made visible.
				switch (_td.HasEconomTicketsDpt)
				{
					case 2: iDptFlightY.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/plane_dpt_request.png")); break;
					case 1: iDptFlightY.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/plane_dpt_yes.png")); break;
					case 0: iDptFlightY.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/plane_dpt_no.png")); break;
					case null: iDptFlightY.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/plane_dpt_request.png")); break;
					default: throw new InvalidOperationException("Wrong flight stop value.");
				}
				switch (_td.HasEconomTicketsRtn)
				{
					case 2: iRtnFlightY.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/plane_rtn_request.png")); break;
					case 1: iRtnFlightY.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/plane_rtn_yes.png")); break;
					case 0: iRtnFlightY.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/plane_rtn_no.png")); break;
					case null: iRtnFlightY.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/plane_rtn_request.png")); break;
					default: throw new InvalidOperationException("Wrong flight stop value.");
				}
				// The business-class images reuse the same departure and return pictures as
				// economy; they differ only in which Image control they fill.
				switch (_td.HasBusinessTicketsDpt)
				{
					case 2: iDptFlightC.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/plane_dpt_request.png")); break;
					case 1: iDptFlightC.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/plane_dpt_yes.png")); break;
					case 0: iDptFlightC.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/plane_dpt_no.png")); break;
					case null: iDptFlightC.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/plane_dpt_request.png")); break;
					default: throw new InvalidOperationException("Wrong flight stop value.");
				}
				switch (_td.HasBusinessTicketsRtn)
				{
					case 2: iRtnFlightC.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/plane_rtn_request.png")); break;
					case 1: iRtnFlightC.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/plane_rtn_yes.png")); break;
					case 0: iRtnFlightC.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/plane_rtn_no.png")); break;
					case null: iRtnFlightC.Source = new BitmapImage(new Uri("pack://application:,,,/CyraRo;component/Images/plane_rtn_request.png")); break;
					default: throw new InvalidOperationException("Wrong flight stop value.");
				}
				// Shown only after all four switches succeed, which also undoes any hiding from an
				// earlier pass.
				lC.Visibility = Visibility.Visible;
				iDptFlightY.Visibility = Visibility.Visible;
				iDptFlightC.Visibility = Visibility.Visible;
				iRtnFlightY.Visibility = Visibility.Visible;
				iRtnFlightC.Visibility = Visibility.Visible;
				return;
			}
			// Reached only when TicketsIncluded is null.
			lY.Content = "нет данных о перелётах";
			lC.Visibility = Visibility.Hidden;
			iDptFlightY.Visibility = Visibility.Hidden;
			iDptFlightC.Visibility = Visibility.Hidden;
			iRtnFlightY.Visibility = Visibility.Hidden;
			iRtnFlightC.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Opens the clicked link with the system's default handler, but only for absolute http or
		/// https URIs; other schemes are ignored. Handled is set in every case so the Hyperlink
		/// does not try to navigate by itself.
		/// </summary>
		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			if (e.Uri != null && e.Uri.IsAbsoluteUri &&
				(e.Uri.Scheme == Uri.UriSchemeHttp || e.Uri.Scheme == Uri.UriSchemeHttps))
				Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			e.Handled = true;
		}
	}
}
