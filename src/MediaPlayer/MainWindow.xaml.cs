/*
 * Defines a WPF window whose constructor only loads the layout declared in its XAML, with no
 * behaviour of its own.
 */
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input.StylusPlugIns;
using com.alvoto.MediaPlayer.Player;
using com.alvoto.MediaPlayer.UI;

namespace com.alvoto.MediaPlayer
{
    public partial class SearchWindow : Window
    {

        public SearchWindow()
        {
            InitializeComponent();
        }
    }
}
