using System.Windows;

namespace Alrilin.Tools.RevitPlugin.Actions.FeedbackAction
{
    /// <summary>
    /// Takes the user's feedback text.
    /// </summary>
    public partial class FeedbackForm
    {
        public FeedbackForm()
        {
            InitializeComponent();

            // These texts follow Resources.Culture, which the action sets in Initialize before it
            // creates the form.
            Instruction.Text = Alrilin.Tools.RevitPlugin.Resources.Resources.FeedbackInstruction;
            SendButton.Content = Alrilin.Tools.RevitPlugin.Resources.Resources.Send;
            CancelButton.Content = Alrilin.Tools.RevitPlugin.Resources.Resources.Cancel;
        }

        public string FeedbackText => Feedback.Text;

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            // Setting DialogResult works only on a window opened with ShowDialog; otherwise it
            // throws InvalidOperationException.
            window.DialogResult = true;
            window.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            window.DialogResult = false;
            window.Close();
        }
    }
}
