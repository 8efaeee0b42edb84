/*
 * Provides the content of the download dialog. The two properties read and write the named
 * progress bar and text block. The cancel button sets the hosting window's DialogResult to false
 * and closes it, and AzureClient treats that as a cancel.
 */
using System.Windows;
using System.Windows.Controls;
using Alrilin.Tools.RevitPlugin.Resources;

namespace Alrilin.Tools.RevitPlugin
{
    public partial class AzureClientProgress : UserControl
    {
        public double ProgressValue
        {
            get { return Progress.Value; }
            set { Progress.Value = value; }
        }

        public string DownloadTextValue
        {
            get { return DownloadText.Text; }
            set { DownloadText.Text = value; }
        }

        public AzureClientProgress()
        {
            InitializeComponent();

            this.CancelButton.Content = Alrilin.Tools.RevitPlugin.Resources.Resources.Cancel;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            // Must be set before Close, so ShowDialog returns false.
            window.DialogResult = false;
            window.Close();
        }
    }
}
