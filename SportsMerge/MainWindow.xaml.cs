/*
 * Opens one modal window per sport from four buttons, each owned by this main window; ShowDialog
 * blocks the handler until that window closes, so only one sport window is open at a time.
 */
using System.Windows;

namespace SportsMerge
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Soccer_Click(object sender, RoutedEventArgs e)
        {
            new SoccerForm { Owner = this }.ShowDialog();
        }

        private void Baseball_Click(object sender, RoutedEventArgs e)
        {
            new WndBaseball { Owner = this }.ShowDialog();
        }

        private void BasketVolley_Click(object sender, RoutedEventArgs e)
        {
            new BasketVolleyForm { Owner = this }.ShowDialog();
        }

        private void Badminton_Click(object sender, RoutedEventArgs e)
        {
            new WndBadminton { Owner = this }.ShowDialog();
        }
    }
}
