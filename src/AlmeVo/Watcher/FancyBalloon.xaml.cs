/*
 * Code-behind of a tray balloon: the title and text properties read and write two text blocks
 * directly, so they work only after InitializeComponent. A left-button release anywhere on the
 * control and the close button both go through OnClick, which raises Click with the matching flag
 * and then closes the balloon on the tray icon that hosts the control.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using H.NotifyIcon;

namespace AlmeVo.Watcher
{
    /// <summary>
    ///     Всплывающее сообщение над иконкой в трее
    /// </summary>
    public partial class FancyBalloon : UserControl
    {
        // Щелчок по сообщению (Closed = false) или по кнопке закрытия (Closed = true)
        public event EventHandler<FancyBalloonEventArgs> Click;

        public FancyBalloon()
        {
            InitializeComponent();
        }

        // Заголовок
        public string BalloonText
        {
            get { return tTitle.Text; }
            set { tTitle.Text = value; }
        }

        // Текст
        public string BalloonContent
        {
            get { return tContent.Text; }
            set { tContent.Text = value; }
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnClick(false);
        }

        private void bClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OnClick(true);
        }

        private void OnClick(bool closed)
        {
            if (Click != null)
            {
                // Subscribers run before the balloon is closed, so they can still read its title
                // and text.
                Click(this, new FancyBalloonEventArgs(closed));
            }
            TaskbarIcon.GetParentTaskbarIcon(this).CloseBalloon();
        }
    }

    public class FancyBalloonEventArgs : EventArgs
    {
        public FancyBalloonEventArgs(bool closed)
        {
            Closed = closed;
        }

        // Сообщение закрыто кнопкой, а не открыто щелчком
        public bool Closed { get; private set; }
    }
}
