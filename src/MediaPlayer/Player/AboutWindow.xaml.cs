/*
 * Shows an About window sized to its background image and labelled with the executing assembly's
 * version; releasing the left mouse button on the close button closes it.
 */
namespace com.alvoto.MediaPlayer.Player
{
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;

    public partial class About : System.Windows.Window
    {
        public About()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Width = imgBackground.Source.Width;
            this.Height = imgBackground.Source.Height;
            
            AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();

            // Version.ToString() on an assembly version gives all four parts, for example 1.2.0.0.
            string versionString = assemblyName.Version.ToString();

            lblVersionNr.Content = versionString;
        }

        private void btnClose_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
