/*
 * License dialog: on load it shows license.rtf from the application directory, read-only, in a
 * grey RichTextBox, and the Accept and Decline radio buttons set an acceptance flag. When the
 * window closes, an accepted EULA leads to a call to CreateEulaAcceptedFile; otherwise a declined
 * message is shown. The EulaAccepted property exposes the flag to the code that opened the dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;


using System.IO;

namespace com.alvoto.MediaPlayer.Player
{
    /// <summary>
    /// Interaction logic for EULA.xaml
    /// </summary>
    public partial class EULA : Window
    {
        /// <summary>
        /// Starts false, so closing without choosing Accept counts as declining.
        /// </summary>
        private bool eulaAccepted = false;

        public EULA()
        {
            InitializeComponent();
        }

        public bool EulaAccepted
        {
            get { return eulaAccepted; }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (eulaAccepted)
            {
                EulaAccepted acceptedEula = new EulaAccepted();
                acceptedEula.CreateEulaAcceptedFile();
            }
            if (!eulaAccepted)
            {
                MessageBox.Show("The EULA was declined. Zero MusicPlayer will now close.", "EULA Declined!");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            setLicenseText();
        }

        private void setLicenseText()
        {
            // Errors are swallowed, so an unreadable license file just leaves the box empty.
            try
            {
                rtbLicense.IsReadOnly = true;
                rtbLicense.Background = new SolidColorBrush(Color.FromRgb(200, 200, 200));
                setRichTextBoxContent();
            }
            catch (Exception)
            {
            }
        }

        private void setRichTextBoxContent()
        {
            string dirPath = getAppDirectory();
            string filePath = dirPath + "license.rtf"; 

            // If the file is missing, the box stays empty without any error.
            if (File.Exists(filePath))
            {
                TextRange textRange = new TextRange(rtbLicense.Document.ContentStart, rtbLicense.Document.ContentEnd);
                FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate);
                textRange.Load(fs, DataFormats.Rtf);
                fs.Close();
            }

        }

        /// <summary>
        /// Ensures a trailing separator so a file name can be appended directly; for example, "App"
        /// becomes "App" followed by the separator character.
        /// </summary>
        private string getAppDirectory()
        {
            string separator = "";
            string dirPath = "";
            char delimiter = System.IO.Path.DirectorySeparatorChar;
            separator = delimiter.ToString();
            dirPath = AppDomain.CurrentDomain.BaseDirectory;
            if (!dirPath.EndsWith(separator))
            {
                dirPath += separator;
            }

            return dirPath;
        }

        private void rbAccept_Checked(object sender, RoutedEventArgs e)
        {
            eulaAccepted = true;
        }

        private void rbDecline_Checked(object sender, RoutedEventArgs e)
        {
            eulaAccepted = false;
        }
    }
}
