using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace com.alvoto.MediaPlayer.UI
{
    public partial class AlbumPlaybackInfo : UserControl
    {
        /// <summary>
        /// The three registrations have no default value or change callback, so each text starts as
        /// null and is shown only through the XAML bindings on "root".
        /// </summary>
        public static readonly DependencyProperty SongIndexTextProperty = DependencyProperty.Register("SongIndexText", typeof(string), typeof(AlbumPlaybackInfo));
        public static readonly DependencyProperty SongTitelTextProperty = DependencyProperty.Register("SongTitelText", typeof(string), typeof(AlbumPlaybackInfo));
        public static readonly DependencyProperty SongDurationTextProperty = DependencyProperty.Register("SongDurationText", typeof(string), typeof(AlbumPlaybackInfo));

        /// <summary>
        /// Displays one song's index, title and duration side by side. Callers set the three text
        /// properties and the bound TextBlocks update.
        /// </summary>
        public AlbumPlaybackInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the text for the song index.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string SongIndexText
        {
            // The XAML binds to this dependency property by name, so renaming it means changing
            // the Path in the bindings too.
            get { return (string)GetValue(SongIndexTextProperty); }
            set { SetValue(SongIndexTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text for the song titel.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string SongTitelText
        {
            get { return (string)GetValue(SongTitelTextProperty); }
            set { SetValue(SongTitelTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text for the song's duration.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string SongDurationText
        {
            get { return (string)GetValue(SongDurationTextProperty); }
            set { SetValue(SongDurationTextProperty, value); }
        }
    }
}
