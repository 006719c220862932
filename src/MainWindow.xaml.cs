/*
 * Window that forwards load and save menu clicks to its embedded game control and lets callers
 * enable or disable the save menu item.
 */
using System.Windows;

namespace MedievalSpaceWarrior
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates mainUserControl from the XAML.
            this.mainUserControl.owner = this;
        }
        public void EnableSaveGameMenuItem(bool enable)
        {
            this.saveGameMenuItem.IsEnabled = enable;
        }
        private void LoadGameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.mainUserControl.LoadGame();
        }
        private void SaveGameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.mainUserControl.verb_save();
            // Asks WPF to redraw the control after saving.
            this.mainUserControl.InvalidateVisual();
        }
    }
}
