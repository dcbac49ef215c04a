/*
 * Licence window. The constructor reads eula.htm from the application's resources and shows it in
 * the WebBrowser with NavigateToString. It then cancels every later navigation, so links in the
 * text cannot load another page. The accept and cancel handlers end the dialog with true or false.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace JALRIVIO.IxriNix.UI.Views
{
    /// <summary>
    /// Interaction logic for EulaView.xaml
    /// </summary>
    public partial class EulaView
    {
        #region Fields
        private const string EulaFileName = "eula.htm";
        #endregion Fields

        #region C`tors

        public EulaView()
        {
            InitializeComponent();

            // The relative URI resolves against the application's resources, and both streams are
            // disposed once the text has been read.
            using (Stream stream = Application.GetResourceStream(new Uri(EulaFileName, UriKind.Relative)).Stream)
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    string strLicense = sr.ReadToEnd();

                    webBrowser.NavigateToString(strLicense);
                    webBrowser.Navigating += OnNavigating;
                }
            }
        }
        #endregion C`tro

        /// <summary>
        /// Cancels every navigation it sees, including clicked links.
        /// </summary>
        private void OnNavigating(object sender, NavigatingCancelEventArgs e)
        {
            //Stop the event of navigage
            e.Cancel = true;
        }

        private void OnAcceptClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult needs a window opened with ShowDialog, and that call then
            // returns true.
            this.DialogResult = true;
            this.Close();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns false for a refusal.
            this.DialogResult = false;
            this.Close();
        }
    }
}
