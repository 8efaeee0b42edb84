/*
 * Code-behind of the prefix prompt. It fills labels and buttons from localized resources and shows
 * a live preview of the resulting pipe number as the user types. It closes its host window with
 * DialogResult true for Number or false for Cancel, which the caller reads from ShowDialog before
 * taking PrefixText.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alrilin.Tools.RevitPlugin.Actions.NumberPipesAction
{
    /// <summary>
    ///     Interaktionslogik für RequestPrefixForm.xaml
    /// </summary>
    public partial class RequestPrefixForm
    {
        #region Fields

        private readonly string _numberText;

        #endregion


        #region Constructors

        public RequestPrefixForm()
        {
            InitializeComponent();

            MainInstruction.Text = Alrilin.Tools.RevitPlugin.Resources.Resources.NumberPipesMainInstruction;
            Instruction.Text = Alrilin.Tools.RevitPlugin.Resources.Resources.NumberPipesInstruction;
            NumberButton.Content = Alrilin.Tools.RevitPlugin.Resources.Resources.NumberPipes;
            CancelButton.Content = Alrilin.Tools.RevitPlugin.Resources.Resources.Cancel;

            _numberText = $"[{Alrilin.Tools.RevitPlugin.Resources.Resources.Number}]";
        }

        #endregion


        #region Properties

        public string PrefixText => Prefix.Text;

        #endregion


        #region Action Handler

        private void NumberButton_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            // Setting DialogResult on the window found via GetWindow is what makes the caller's
            // ShowDialog return true.
            window.DialogResult = true;
            window.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            window.DialogResult = false;
            window.Close();
        }

        private void Prefix_KeyUp(object sender, KeyEventArgs e)
        {
            // The preview updates on key release. An empty prefix clears it; otherwise the preview
            // shows the prefix followed by the bracketed Number text, so prefix W shows W and then
            // that text.
            if (string.IsNullOrEmpty(Prefix.Text))
                PrefixPreview.Text = string.Empty;
            else
                PrefixPreview.Text = Prefix.Text + _numberText;
        }

        #endregion
    }
}
