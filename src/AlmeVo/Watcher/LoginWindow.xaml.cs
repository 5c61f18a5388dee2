/*
 * Login dialog that prefills the saved login and password, tries to build a service client from
 * what was entered, and saves the entered values and closes only when that succeeds.
 */
using System;
using System.Windows;

namespace AlmeVo.Watcher
{
    /// <summary>
    ///     Окно входа: при успехе хранит клиента службы, при отмене Client остаётся null
    /// </summary>
    public partial class LoginWindow : Window
    {
        internal Client Client { get; private set; }

        public LoginWindow()
        {
            InitializeComponent();
            tLogin.Text = Settings.Login;
            tPassword.Password = Settings.Pasword;
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            // Only the login is trimmed; the password goes on exactly as typed.
            string login = tLogin.Text.Trim();
            if (string.IsNullOrEmpty(login))
            {
                MessageBox.Show("Укажите имя пользователя.", "Информация");
                return;
            }

            try
            {
                Client = new Client(login, tPassword.Password);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Сообщение", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Reached only after the client was made, so a refused login never overwrites the
            // stored values.
            Settings.Login = login;
            Settings.Pasword = tPassword.Password;
            Close();
        }
    }
}
