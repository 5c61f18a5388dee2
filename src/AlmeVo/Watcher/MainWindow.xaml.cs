/*
 * Main window of a tray-resident order watcher. On load it asks for a login, fills a grid with
 * orders for a date range, and starts a 15-second one-shot timer. On each tick the timer fetches
 * orders from the start of yesterday and raises a tray balloon when an id above
 * Settings.LastOrderId appears. Grid rows are built as a DataTable whose column names match the
 * bindings set in Window_Loaded. Selecting a row fills the detail labels and icons from the Order
 * object stored in that row. Closing only hides the window; the app exits only through the
 * Shutdown menu handlers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AlmeVo.ClientLib;

namespace AlmeVo.Watcher
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Данные

        /// <summary>
        /// Orders from the most recent successful GetOrders in FindOrders. The context-menu
        /// handlers look rows up here by id, so it must match what the grid shows.
        /// </summary>
        private OrderCollection _lastOrderSet = null;
        /// <summary>
        /// One-shot timer created in Window_Loaded. Its Elapsed handler restarts it, so each check
        /// begins 15 s after the previous one finished.
        /// </summary>
        private System.Timers.Timer _ordersTimer = null;
        /// <summary>
        /// Client returned by the login window at startup. In this class it is read only by the
        /// first FindOrders call in Window_Loaded.
        /// </summary>
        private Client _client = null;

        #endregion

        #region Конструктор

        public MainWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Обработчики

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Задать границы поиска
            this.tFrom.SelectedDate = DateTime.Now.AddDays(-7);
            // The default search range is the last seven days. FindOrders uses only the date part
            // of both pickers.
            this.tTo.SelectedDate = DateTime.Now;

            // Задать привязки колонок
            (this.dg.Columns[0] as DataGridTextColumn).Binding = new System.Windows.Data.Binding("IdStr");
            (this.dg.Columns[1] as DataGridTextColumn).Binding = new System.Windows.Data.Binding("CreateDateStr");
            (this.dg.Columns[2] as DataGridTextColumn).Binding = new System.Windows.Data.Binding("UserName");
            (this.dg.Columns[3] as DataGridTextColumn).Binding = new System.Windows.Data.Binding("Phone");
            (this.dg.Columns[4] as DataGridTextColumn).Binding = new System.Windows.Data.Binding("Email");
            (this.dg.Columns[5] as DataGridHyperlinkColumn).Binding = new System.Windows.Data.Binding("Hide");

            // Показ окна входа
            LoginWindow w = new LoginWindow();
            // ShowDialog blocks until the login window closes, so the client is read only after
            // login ends. If it is null, FindOrders builds its own client from Settings.
            w.ShowDialog();
            _client = w.Client;

            // Первый показ заказов
            FindOrders(_client);

            // Таймер на поиск новых заказов
            _ordersTimer = new System.Timers.Timer(15000);
            // With AutoReset off the timer fires once per Start. The Elapsed handler stops it and
            // restarts it in finally, so ticks cannot overlap even when a request is slow.
            _ordersTimer.AutoReset = false;
            _ordersTimer.Elapsed += new System.Timers.ElapsedEventHandler(_ordersTimer_Elapsed);
            _ordersTimer.Start();
        }

        /// <summary>
        /// Elapsed runs on a thread-pool thread. Dispatcher.Invoke moves the work to the UI thread
        /// so the tray icon and balloon can be touched safely.
        /// </summary>
        private void _ordersTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate() 
            {
                _ordersTimer.Stop();

                try
                {
                    Order[] orders;
                    // A fresh client is built from the stored credentials on each tick and
                    // disposed right after the call, so no connection is held between ticks.
                    using (Client client = new Client(Settings.Login, Settings.Pasword))
                    {
                        // The range runs from midnight yesterday to now. At 10:00 on the 5th it
                        // covers the 4th 00:00 through the 5th 10:00. There is no text filter, and
                        // the last argument is false.
                        orders = client.GetOrders(DateTime.Now.Date.AddDays(-1), DateTime.Now, null, false).ToArray();
                    }
                    // An empty result leaves LastOrderId unchanged, so nothing is announced.
                    if (orders.Length > 0)
                    {
                        // Определить максимальный идентификатор заказа
                        int maxOrderId = orders.Max(o => o.Id);

                        // Если это заказ, о котором не сообщали, то сообщить
                        if (maxOrderId > Settings.LastOrderId)
                        {
                            // Only the order with the highest id is announced. If three new orders
                            // arrive in one interval, one balloon appears and LastOrderId jumps
                            // past all three.
                            Order lastOrder = orders.Where(o => o.Id == maxOrderId).First();
                            FancyBalloon balloon = new FancyBalloon();
                            // The 00000 format pads the id to at least five digits, so 42 shows as
                            // #00042 and larger ids print in full.
                            balloon.BalloonText = string.Format("Новый заказ #{0:00000}", lastOrder.Id);
                            balloon.BalloonContent = string.Format("{0} - {1}, {2} от {3}",
                                lastOrder.CityFrom, lastOrder.CountryTo,
                                lastOrder.CreateDate.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture), 
                                lastOrder.UserName
                                );
                            // Clicking the balloon shows the window and reloads the grid through
                            // balloon_Click.
                            balloon.Click += new EventHandler<FancyBalloonEventArgs>(balloon_Click);
                            // A timeout of Int32.MaxValue milliseconds, about 24.8 days, keeps the
                            // balloon up until the user closes it.
                            this.ti.ShowCustomBalloon(
                                balloon, 
                                System.Windows.Controls.Primitives.PopupAnimation.Slide, 
                                Int32.MaxValue);

                            // The baseline moves only after the balloon is shown, so the same
                            // order is not announced again on the next tick.
                            Settings.LastOrderId = maxOrderId;
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The restart runs whether the fetch succeeded or threw. Exceptions are
                    // dropped by the empty catch, so a failed check just waits for the next
                    // interval.
                    _ordersTimer.Start();
                }
            }
            ));
        }

        // Обработчик открытия новых заказов
        private void balloon_Click(object sender, FancyBalloonEventArgs e)
        {
            // The window is shown only when the args report Closed as false. The reload below runs
            // in both cases.
            if (!e.Closed)
            {
                this.Show();
            }
            FindOrders();
        }

        // Отображение дополнительной информации о приложении
        private void mCode_Click(object sender, RoutedEventArgs e)
        {
            CodeWindow w = new CodeWindow();
            w.ShowDialog();
        }

        // Смена текущего пользователя
        private void miChangeUser_Click(object sender, RoutedEventArgs e)
        {
            // Clearing LastOrderId to 0 lets the next FindOrders set a new baseline from the new
            // user's orders. Without that, the old user's maximum id would stay in force.
            Settings.Login = string.Empty;
            Settings.Pasword = string.Empty;
            Settings.LastOrderId = 0;

            LoginWindow w = new LoginWindow();
            w.ShowDialog();
            // The new client is used for this one load. Later loads and timer ticks build clients
            // from Settings, which the login window is expected to fill.
            Client newClient = w.Client;

            FindOrders(newClient);
        }

        /// <summary>
        /// Cancelling the close and hiding keeps the app running in the tray. Only mExit_Click and
        /// miExit_Click end it, through Application.Current.Shutdown.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // сообщить, что приложение переходит в фоновый режим
            if (Settings.Help_TrayIcon)
            {
                this.ti.ShowBalloonTip("Информация", "Теперь приложение всегда доступно с помощью данной иконки.", Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
                // The flag is cleared after the first hint, so the tray tip appears only on the
                // first close.
                Settings.Help_TrayIcon = false;
            }

            this.Hide();
            e.Cancel = true;
        }

        // Отображение окна при щелчке на пункте меню
        private void mOrders_Click(object sender, RoutedEventArgs e)
        {
            this.Show();
        }

        // Закрыть приложение
        private void mExit_Click(object sender, RoutedEventArgs e)
        {
            // Shutdown bypasses the cancel in Window_Closing, so this is one of the two real
            // exits.
            Application.Current.Shutdown();
        }
        
        // Кнопка "поиск"
        private void bFind_Click(object sender, RoutedEventArgs e)
        {
            FindOrders();
        }

        #endregion

        #region Собственные методы

        // Ищет заказы.
        private void FindOrders()
        {
            // Passing null makes the overload create and dispose a client from the stored
            // credentials.
            FindOrders(null);
        }

        // Ищет заказы.
        private void FindOrders(Client client)
        {
            // Set only when this method creates the client, so the finally block disposes only
            // what it owns and never a client passed in by the caller.
            Client created = null;
            try
            {
                if (client == null)
                {
                    client = created = new Client(Settings.Login, Settings.Pasword);
                }

                // The end date is stretched to 23:59:59 so the last chosen day is included;
                // picking the 5th searches up to the 5th 23:59:59. An empty date picker makes
                // .Value throw, and the catch shows the error. An indeterminate checkbox counts as
                // unchecked.
                _lastOrderSet = client.GetOrders(tFrom.SelectedDate.Value.Date, tTo.SelectedDate.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59), tFilter.Text.Trim(), cbShowHiden.IsChecked.HasValue ? cbShowHiden.IsChecked.Value : false);

                DataTable dt = new DataTable();
                // These column names are the binding paths set in Window_Loaded.
                dt.Columns.Add("IdStr", typeof(string));
                dt.Columns.Add("CreateDateStr", typeof(string));
                dt.Columns.Add("UserName", typeof(string));
                dt.Columns.Add("Phone", typeof(string));
                dt.Columns.Add("Email", typeof(string));
                dt.Columns.Add("Hide", typeof(string));
                // The Order column carries the object itself so dg_SelectionChanged can read full
                // details from the row. No grid column binds to it.
                dt.Columns.Add("Order", typeof(Order));
                foreach (Order o in _lastOrderSet)
                {
                    // Unprocessed orders get the link text "скрыть" in the Hide column; processed
                    // ones get an empty string.
                    dt.Rows.Add(o.IdStr, o.CreateDateStr, o.UserName, o.Phone, o.Email, (o.IsProcessed ? string.Empty : "скрыть"), o);
                }

                // Binding to the DataView makes each grid item a DataRowView, which the selection
                // and click handlers cast to.
                this.dg.ItemsSource = dt.DefaultView;

                if (_lastOrderSet.Count > 0)
                {
                    for (int i = 0; i < _lastOrderSet.Count; i++)
                    {
                        var cell = DataGridHelpers.GetCell(dg, i, 5);
                        var linkContent = cell.Content as TextBlock;
                        var link = linkContent.Inlines.FirstInline;
                    }

                    // Selecting the first row raises dg_SelectionChanged, so the detail panel
                    // fills right after each load.
                    this.dg.SelectedIndex = 0;
                }

                // Если это первый показ, сохранить самый новый id заказа
                if (Settings.LastOrderId == 0 && _lastOrderSet.Count > 0)
                {
                    // On the first load, and after a user change, the newest id becomes the
                    // baseline. This keeps the timer from announcing orders that were already
                    // listed.
                    Settings.LastOrderId = _lastOrderSet.Max(o => o.Id);
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a network error or an empty date picker, is shown to the
                // user. The grid keeps whatever it showed before.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                if (created != null)
                {
                    created.Dispose();
                }
            }
        }

        // Сменилась выделенная строка
        private void dg_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection leaves AddedItems empty, and the detail panel keeps its last
            // contents.
            if (e.AddedItems.Count > 0)
            {
                DataRowView drv = (DataRowView)e.AddedItems[0];
                Order o = (Order)drv["Order"];

                // The date uses Russian month names, e.g. 5 March 2024 14:30 prints as a Russian
                // day-month-year string followed by 14:30.
                this.lOrder.Content = string.Format("Заказ #{0:00000} ({1})", o.Id, o.CreateDate.ToString("dd MMMM yyyy HH:mm", CultureInfo.GetCultureInfo("ru-RU")));
                this.lCityFrom.Content = o.CityFrom;
                this.lResort.Content = o.CityTo;
                this.lCountry.Content = o.CountryTo;
                this.lMeal.Content = o.Meal;
                this.lNights.Content = o.Nights;
                this.lHtPlace.Content = o.HtPlace;
                // A non-blank room is added to the placement text with a single space between
                // them.
                if (!string.IsNullOrWhiteSpace(o.Room))
                {
                    this.lHtPlace.Content = this.lHtPlace.Content.ToString() + " " + o.Room;
                }
                this.lHotel.Content = o.Hotel;
                this.lSourceName.Content = o.SourceName;
                this.lPrice.Content = string.Format("{0} {1}", o.Price, o.Currency);
                this.lTourDate.Content = o.CheckIn.ToString("dd.MM.yyyy", CultureInfo.GetCultureInfo("ru-RU"));
                this.lComment.Content = string.IsNullOrWhiteSpace(o.UserComment) ? "нет замечаний" : o.UserComment.Trim();
                this.lTourists.Content = string.Format("{0} взр. + {1} дет.", o.Adults, o.Kids);
                this.lTourName.Content = string.IsNullOrWhiteSpace(o.TourName) ? "нет данных" : o.TourName;

                // new Uri throws on a string that is not an absolute URI. That would leave the
                // rest of the panel unfilled for this selection.
                if (!string.IsNullOrEmpty(o.TourUrl))
                {
                    // Exactly one of the link and the fallback label is visible at a time.
                    this.hTourUrl.NavigateUri = new Uri(o.TourUrl);
                    this.tTourUrl.Visibility = System.Windows.Visibility.Visible;
                    this.lTourUrl.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    this.tTourUrl.Visibility = System.Windows.Visibility.Hidden;
                    this.lTourUrl.Visibility = System.Windows.Visibility.Visible;
                }

                // отобразить информацию о гостинице
                if (o.HotelIsInStop.HasValue)
                {
                    // Hotel mapping: 0 shows the yes image, 1 the no image, 2 the request image.
                    // Any other value throws out of this handler.
                    switch (o.HotelIsInStop.Value)
                    {
                        case 2:
                            this.iHotel.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/hotel_request.png"));
                            break;
                        case 1:
                            this.iHotel.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/hotel_no.png"));
                            break;
                        case 0:
                            this.iHotel.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/hotel_yes.png"));
                            break;
                        default:
                            throw new InvalidOperationException("Wrong hotel stop value.");
                    }
                }
                else
                {
                    // A null hotel status shows the same request image as 2.
                    this.iHotel.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/hotel_request.png"));
                }

                // информации о перелётах
                if (o.TicketsIncluded.HasValue)
                {
                    // TicketsIncluded == false and a null TicketsIncluded (the else branch below)
                    // produce the same hidden-icons state.
                    if (o.TicketsIncluded == false)
                    {
                        this.lY.Content = "нет данных о перелётах";
                        this.lC.Visibility = System.Windows.Visibility.Hidden;
                        this.iDptFlightY.Visibility = System.Windows.Visibility.Hidden;
                        this.iDptFlightC.Visibility = System.Windows.Visibility.Hidden;
                        this.iRtnFlightY.Visibility = System.Windows.Visibility.Hidden;
                        this.iRtnFlightC.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        // All four flight icons use the same mapping, which is the reverse of the
                        // hotel one: 1 shows yes, 0 shows no, 2 or null shows request, and any
                        // other value throws.
                        this.lY.Content = "Y:";

                        // Economy dpt
                        if (o.HasEconomTicketsDpt.HasValue)
                        {
                            switch (o.HasEconomTicketsDpt.Value)
                            {
                                case 2:
                                    this.iDptFlightY.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/plane_dpt_request.png"));
                                    break;
                                case 1:
                                    this.iDptFlightY.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/plane_dpt_yes.png"));
                                    break;
                                case 0:
                                    this.iDptFlightY.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/plane_dpt_no.png"));
                                    break;
                                default:
                                    throw new InvalidOperationException("Wrong flight stop value.");
                            }
                        }
                        else
                        {
                            this.iDptFlightY.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/plane_dpt_request.png"));
                        }

                        // Economy rtn
                        if (o.HasEconomTicketsRtn.HasValue)
                        {
                            switch (o.HasEconomTicketsRtn.Value)
                            {
                                case 2:
                                    this.iRtnFlightY.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/plane_rtn_request.png"));
                                    break;
                                case 1:
                                    this.iRtnFlightY.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/plane_rtn_yes.png"));
                                    break;
                                case 0:
                                    this.iRtnFlightY.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/plane_rtn_no.png"));
                                    break;
                                default:
                                    throw new InvalidOperationException("Wrong flight stop value.");
                            }
                        }
                        else
                        {
                            this.iRtnFlightY.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/plane_rtn_request.png"));
                        }

                        // Business dpt
                        if (o.HasBusinessTicketsDpt.HasValue)
                        {
                            switch (o.HasBusinessTicketsDpt.Value)
                            {
                                case 2:
                                    this.iDptFlightC.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/plane_dpt_request.png"));
                                    break;
                                case 1:
                                    this.iDptFlightC.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/plane_dpt_yes.png"));
                                    break;
                                case 0:
                                    this.iDptFlightC.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/plane_dpt_no.png"));
                                    break;
                                default:
                                    throw new InvalidOperationException("Wrong flight stop value.");
                            }
                        }
                        else
                        {
                            this.iDptFlightC.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/plane_dpt_request.png"));
                        }

                        // Business rtn
                        if (o.HasBusinessTicketsRtn.HasValue)
                        {
                            switch (o.HasBusinessTicketsRtn.Value)
                            {
                                case 2:
                                    this.iRtnFlightC.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/plane_rtn_request.png"));
                                    break;
                                case 1:
                                    this.iRtnFlightC.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/plane_rtn_yes.png"));
                                    break;
                                case 0:
                                    this.iRtnFlightC.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/plane_rtn_no.png"));
                                    break;
                                default:
                                    throw new InvalidOperationException("Wrong flight stop value.");
                            }
                        }
                        else
                        {
                            this.iRtnFlightC.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/CyraRo;component/Images/plane_rtn_request.png"));
                        }

                        // The icons are made visible again because a previous selection without
                        // flights may have hidden them.
                        this.lC.Visibility = System.Windows.Visibility.Visible;
                        this.iDptFlightY.Visibility = System.Windows.Visibility.Visible;
                        this.iDptFlightC.Visibility = System.Windows.Visibility.Visible;
                        this.iRtnFlightY.Visibility = System.Windows.Visibility.Visible;
                        this.iRtnFlightC.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else
                {
                    this.lY.Content = "нет данных о перелётах";
                    this.lC.Visibility = System.Windows.Visibility.Hidden;
                    this.iDptFlightY.Visibility = System.Windows.Visibility.Hidden;
                    this.iDptFlightC.Visibility = System.Windows.Visibility.Hidden;
                    this.iRtnFlightY.Visibility = System.Windows.Visibility.Hidden;
                    this.iRtnFlightC.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        // Выход из приложения
        private void miExit_Click(object sender, RoutedEventArgs e)
        {
            // The second real exit; Window_Closing would otherwise only hide the window.
            Application.Current.Shutdown();
        }

        // Показать окно при двойном щелчке по иконке в трее
        private void ti_TrayMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            this.Show();
        }

        // Пометка заказа на удаление
        private void dg_Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // DataContext is the row whose link was clicked, which may differ from the selected
            // row.
            DataRowView drv = ((FrameworkElement)sender).DataContext as DataRowView;
            // Leading zeros are trimmed before parsing the id string from the first column; the
            // row is the one whose link was clicked, whether or not it is selected.
            int id = int.Parse(((string)drv[0]).TrimStart(new[] { '0' }));
            
            // The hide request uses a short-lived client built from the stored credentials.
            try
            {
                using (Client client = new Client(Settings.Login, Settings.Pasword))
                {
                    client.HideOrder(id);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Сообщение", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // The reload runs even when hiding failed, so the grid reflects the server's current
            // state. It also resets the selection to the first row.
            FindOrders();
        }

        // Показ тура
        private void bShowTour_Click(object sender, RoutedEventArgs e)
        {
            ShowTour();
        }

        private void tCode_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter in the code box behaves like the Show Tour button.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                ShowTour();
            }
        }

        // Показывает тур по его коду
        private void ShowTour()
        {
            // A blank or whitespace-only code is rejected before any request.
            if (string.IsNullOrWhiteSpace(tCode.Text.Trim()))
            {
                MessageBox.Show("Укажите код тура (из трёх цифр).", "Информация");
                return;
            }

            TourDescription td = null;
            try
            {
                using (Client client = new Client(Settings.Login, Settings.Pasword))
                {
                    // int.Parse is inside the try, so a non-numeric code fails with a message box
                    // like a server error does.
                    td = client.GetTourDescriptionByCode(int.Parse(tCode.Text.Trim()));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Сообщение", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // The tour window opens only when the lookup returned without throwing.
            TourWindow w = new TourWindow(td);
            w.ShowDialog();
        }

        private void dgcm_Reply_Click(object sender, RoutedEventArgs e)
        {
            // The context-menu handlers act on the selected row, not on the row under the mouse.
            DataRowView drv = this.dg.SelectedItem as DataRowView;
            if (drv == null)
                return;
            // The padded id text, e.g. 00042, is trimmed of leading zeros to 42 before parsing,
            // then the full order is fetched from the last loaded set.
            int id = int.Parse(((string)drv[0]).TrimStart(new[] { '0' }));
            Order order = _lastOrderSet.GetById(id);

            // The mailto: URI is handed to Process.Start, which opens the order's email address in
            // a mail client.
            Process.Start(new ProcessStartInfo("mailto:" + order.Email));

            e.Handled = true;
        }

        private void dgcm_CopyUserName_Click(object sender, RoutedEventArgs e)
        {
            DataRowView drv = this.dg.SelectedItem as DataRowView;
            if (drv == null)
                return;
            int id = int.Parse(((string)drv[0]).TrimStart(new[] { '0' }));
            Order order = _lastOrderSet.GetById(id);

            // Copies the customer name as plain text, using the same selected-row lookup as the
            // Reply handler.
            System.Windows.Clipboard.SetData(DataFormats.Text, order.UserName);
        }

        private void dgcm_CopyUserPhone_Click(object sender, RoutedEventArgs e)
        {
            DataRowView drv = this.dg.SelectedItem as DataRowView;
            if (drv == null)
                return;
            int id = int.Parse(((string)drv[0]).TrimStart(new[] { '0' }));
            Order order = _lastOrderSet.GetById(id);

            // Copies the phone number through the same lookup.
            System.Windows.Clipboard.SetData(DataFormats.Text, order.Phone);
        }

        private void dgcm_CopyUserComment_Click(object sender, RoutedEventArgs e)
        {
            DataRowView drv = this.dg.SelectedItem as DataRowView;
            if (drv == null)
                return;
            int id = int.Parse(((string)drv[0]).TrimStart(new[] { '0' }));
            Order order = _lastOrderSet.GetById(id);

            // Copies the raw comment, which is not trimmed here, unlike the display in the detail
            // panel.
            System.Windows.Clipboard.SetData(DataFormats.Text, order.UserComment);
        }

        // Отображение окна "О программе"
        private void miAbout_Click(object sender, RoutedEventArgs e)
        {
            var w = new AboutWindow();
            // Setting Owner ties the About dialog to this window.
            w.Owner = this;
            w.ShowDialog();
        }

        // Процесс переходов по ссылкам
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Starts a process for the link's absolute URI, and marking the event handled stops
            // the hyperlink's own navigation.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
        #endregion
    }

}
