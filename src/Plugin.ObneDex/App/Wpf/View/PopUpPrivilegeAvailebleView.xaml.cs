/*
 * Small window that shows a preference result: a status word and colour chosen by success, with
 * the message below. Ok closes it.
 */
using System.Windows;
using System.Windows.Media;
using Plugin.ObneDex.App.Models;

namespace Plugin.ObneDex.App.Wpf.View
{
    /// <summary>
    /// Оповещение о результате применения преференции
    /// </summary>
    public partial class PopUpPrivilegeAvailebleView : Window
    {
        public PopUpPrivilegeAvailebleView(ObneDexNotification notification)
        {
            InitializeComponent();
            Status.Text = notification.IsSuccess ? "Успешно" : "Ошибка";
            // The two hex colour strings are parsed into brushes at run time by BrushConverter.
            Status.Foreground = (Brush)new BrushConverter().ConvertFromString(notification.IsSuccess ? "#70B96C" : "#DD4D4A");
            Message.Text = notification.Message;
        }

        private void Ok_Click(object sender, RoutedEventArgs e) => Close();
    }
}
