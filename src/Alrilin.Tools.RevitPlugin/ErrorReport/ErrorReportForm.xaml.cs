using System.Windows;

namespace Alrilin.Tools.RevitPlugin.ErrorReport
{
    /// <summary>
    /// Shows what failed and lets the user send the report.
    /// </summary>
    public partial class ErrorReportForm : Window
    {
        private readonly ErrorReport _errorReport;

        public ErrorReportForm(ErrorReport errorReport)
        {
            InitializeComponent();

            _errorReport = errorReport;

            Title = Alrilin.Tools.RevitPlugin.Resources.Resources.ErrorReportTitle;
            Instruction.Text = Alrilin.Tools.RevitPlugin.Resources.Resources.ErrorReportInstruction;
            Message.Text = errorReport.Exception.Message;
            Details.Text = errorReport.Text;
            SendButton.Content = Alrilin.Tools.RevitPlugin.Resources.Resources.Send;
            CloseButton.Content = Alrilin.Tools.RevitPlugin.Resources.Resources.Close;
        }

        /// <summary>
        /// The report is written to a file and uploaded; a failed upload is swallowed by the client.
        /// </summary>
        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            new AzureClient().UploadErrorReport(_errorReport.WriteToFile());
            Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
