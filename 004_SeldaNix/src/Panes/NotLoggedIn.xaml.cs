/*
 * WPF pane shown when no user is logged in; its button click asks the add-in module's current
 * instance to show the login.
 */
using System.Windows;
using System.Windows.Controls;

namespace SeldaNix.Panes
{
    /// <summary>
    /// Interaction logic for NotLoggedIn.xaml
    /// </summary>
    public partial class NotLoggedIn : UserControl
    {
        public NotLoggedIn()
        {
            this.InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AddinModule.CurrentInstance.ShowLogin();
        }
    }
}
