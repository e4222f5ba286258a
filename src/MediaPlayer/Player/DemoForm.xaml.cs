/*
 * Code-behind for a dialog with a web link, a purchase-information email and a close button. On
 * load, the window sizes itself to its background image. The link and the email are each started
 * through the shell on a new thread, so the click handlers return at once, and errors in those
 * threads are caught and logged through AppLog. The close button's hover handlers change the
 * opacity of two overlaid images and add or remove a red drop shadow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

using System.Diagnostics;
using System.Threading;

using com.alvoto.Copilot.ConvertBase64;

namespace com.alvoto.MediaPlayer.Player
{
    /// <summary>
    /// Interaction logic for DemoForm.xaml
    /// </summary>
    public partial class DemoForm : Window
    {
        public DemoForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the image source's width and height so the background exactly fills the window.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Width = imgBackground.Source.Width;
            Height = imgBackground.Source.Height;
        }

        private void btnAlvotoSoftware_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            startWebLink();
        }

        private void btnPurchaseRequest_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A worker thread opens the mail client so the click handler returns at once.
            ThreadStart threadDelegate = new ThreadStart(sendEmailPurchaseInfo); 
            Thread emailSenderThread = new Thread(threadDelegate); 
            emailSenderThread.Start(); 
        }

        private void btnClose_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// On hover, the lit image is shown at full opacity and the other image gets a red shadow.
        /// </summary>
        private void btnClose_MouseEnter(object sender, MouseEventArgs e)
        {
            btnCloseOn.Opacity = 1.0;
            DropShadowEffect shadow = new DropShadowEffect();
            shadow.BlurRadius = 10;
            shadow.ShadowDepth = 3;
            shadow.Color = Color.FromRgb(254,0,0);
            shadow.Opacity = 1.0;
            btnCloseOff.Effect = shadow;
            btnCloseOff.Opacity = 1.0;
        }

        /// <summary>
        /// Only the shadow is removed and the lit image dimmed to 0.1; btnCloseOff keeps the full
        /// opacity set on enter.
        /// </summary>
        private void btnClose_MouseLeave(object sender, MouseEventArgs e)
        {
            btnCloseOff.Effect = null;
            btnCloseOn.Opacity = 0.1;
        }

        /// <summary>
        /// This catch only covers creating or starting the thread; errors while opening the page
        /// are caught inside startHomePage.
        /// </summary>
        private void startWebLink()
        {
            try
            {
                ThreadStart startHomePageOperationDelegate = new ThreadStart(startHomePage); 
                Thread startHomePageThread = new Thread(startHomePageOperationDelegate); 
                startHomePageThread.Start(); 
            }
            catch (Exception err)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(err.Message + " - DemoForm:startWebLink");
            }
        }

        /// <summary>
        /// Runs on its own thread and passes the URL to the shell as the file name, which opens it
        /// with the registered handler.
        /// </summary>
        private void startHomePage()
        {
            try
            {
                Process webProcess = new Process();
                webProcess.StartInfo.FileName = "http://www.vendor.example";
                webProcess.Start();
            }
            catch (Exception err)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(err.Message + " - DemoForm:startHomePage");
            }
        }

        private void btnPurchaseRequest_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Builds a mailto URI with a fixed subject and a multi-line body, then opens it in the
        /// mail client. Nothing goes out until the user sends the message.
        /// </summary>
        private void sendEmailPurchaseInfo()
        {
            try
            {
                string recipient = "sales@vendor.example";
                string subject = "!Please send me purchase information for Zero MusicPlayer!";
                // URL-encoded CR LF, the form a line break must take inside a mailto body.
                string returnPlaceholder = "%0d%0a";

                string emailBody = "";
                emailBody += "! DO NOT CHANGE THIS TEXT! ";

                // "/n" (forward slash) is a marker for a line break that is swapped for the
                // encoded form later, so "/nSincerely," becomes "%0d%0aSincerely,".
                emailBody += "/n";
                emailBody += "/nIt already contains all the information NECESSARY to inquire about";
                emailBody += "/na single computer license for Zero MusicPlayer.";

                emailBody += "/n";
                emailBody += "/n! THIS EMAIL IS NOT A BINDING CONTRACT !";

                emailBody += "/n";
                emailBody += "/n! YOU ARE NOT OBLIGATED TO PURCHASE ANYTHING !";

                emailBody += "/n";
                emailBody += "/nBy sending this email you will receive an email from";
                emailBody += "/nALVOTO Database + Software Solutions containing information";
                emailBody += "/non how to purchase a single computer license for Zero MusicPlayer.";
                emailBody += "/nYou can decide then whether you wish to purchase a license or NOT.";

                emailBody += "/n";
                emailBody += "/nUntil then enjoy the evaluation copy of Zero MusicPlayer.";
                emailBody += "/nFeel free to distribute the evaluation copy to your friends.";

                emailBody += "/n";
                emailBody += "/nSincerely,";
                emailBody += "/nThe Sales and Development Team";
                emailBody += "/nALVOTO Database + Software Solutions";

                emailBody += "/n";
                emailBody += "/n";
                emailBody += "/n";
                emailBody += "/n";

                // The machine and user names are labelled, converted by CodingBase64, and then
                // appended on their own lines between {{X{{ and }}X}} markers.
                string machineName = "MachineName:" + Environment.MachineName;
                string userName = "UserName:" + Environment.UserName;

                CodingBase64 base64Converter = new CodingBase64();
                machineName = base64Converter.ConvertStringToBase64String(machineName);
                userName = base64Converter.ConvertStringToBase64String(userName);

                emailBody += "/n{{X{{" + machineName + "}}X}}";
                emailBody += "/n{{X{{" + userName + "}}X}}";

                // Replaces every marker, so the body text must not contain "/n" anywhere it is not
                // meant as a line break.
                string body = emailBody.Replace("/n", returnPlaceholder); 

                string argument = ""; 
                argument += "mailto:" + recipient; 
                argument += "?subject=" + subject; 
                argument += "&body=" + body; 

                //Aufruf des E-Mail-Programmes     
                Process emailProcess = new Process();
                // The whole mailto URI is the file name. UseShellExecute lets the shell pass it to
                // the default mail handler, and RedirectStandardOutput must be false when the
                // shell is used.
                emailProcess.StartInfo.FileName = argument;
                emailProcess.StartInfo.UseShellExecute = true;
                emailProcess.StartInfo.RedirectStandardOutput = false;
                emailProcess.Start();

            }
            catch (Exception err)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(err.Message + "  - DemoForm:sendEmailPurchaseInfo");
            }
        }
    }
}
