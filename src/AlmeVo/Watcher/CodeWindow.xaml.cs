/*
 * Lets the user build a tour code of up to three characters from button presses, then looks up
 * that tour's description through a Client opened with the stored login settings. The tour is
 * shown in a TourWindow dialog, and this window closes after that dialog returns.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using AlmeVo.ClientLib;

namespace AlmeVo.Watcher
{
	/// <summary>
	/// Логика взаимодействия для CodeWindow.xaml
	/// </summary>
	public partial class CodeWindow : Window
	{
		public CodeWindow()
		{
			InitializeComponent();
		}

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tCode.Text = string.Empty;
            tCode.Focus();
        }

        private void bClear_Click(object sender, RoutedEventArgs e)
        {
            tCode.Text = string.Empty;
            tCode.Focus();
        }

        private void b_Click(object sender, RoutedEventArgs e)
        {
            // Each button appends its Tag only while the code is shorter than three characters:
            // after "12", one more press gives "123" and later presses do nothing.
            if (tCode.Text.Length < 3)
                tCode.Text += (sender as Button).Tag.ToString();
        }

        private void bShow_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(tCode.Text.Trim()))
            {
                MessageBox.Show("Укажите код тура (из трёх цифр).", "Информация");
                return;
            }

            TourDescription tour = null;

            try
            {
                // A code that is not a number or a failed lookup ends in the catch block, which
                // shows the error and leaves this window open.
                using (Client proxy = new Client(Settings.Login, Settings.Pasword))
                {
                    tour = proxy.GetTourDescriptionByCode(int.Parse(tCode.Text.Trim()));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Сообщение", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            TourWindow wndTour = new TourWindow(tour);
            wndTour.ShowDialog();
            Close();
        }
    }
}
