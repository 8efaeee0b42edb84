/*
 * WPF dialog content that asks for a maximum pipe length in millimeters, starting at 6000. Typing
 * and pasting accept only digits. The range 1000 to 6000 is checked when focus leaves the box and
 * again when Split is pressed. Split and Cancel set the hosting Window's DialogResult, and callers
 * then read PipeLength in meters.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Alrilin.Tools.RevitPlugin.Actions.SplittPipeActions;

public partial class SplittPipeForm : UserControl {
  public double PipeLength {
    get {
      // The text is parsed on every read; for example, 6000 gives 6.0 meters.
      if (double.TryParse(PipeLengthText.Text, out double result)) {
        return result / 1000.0;
      }
      else
        throw new InvalidCastException("The value " + PipeLengthText.Text + " coult not be converted into a number.");
    }
  }

  public string MainInstructionText {
    get => this.MainInstruction.Text;
    set => this.MainInstruction.Text = value;
  }

  public SplittPipeForm() {
    InitializeComponent();

    this.Instruction.Text = Alrilin.Tools.RevitPlugin.Resources.Resources.SplittPipeInstruction;

    this.PipeLengthText.Text = "6000";

    this.SplittButton.Content = Alrilin.Tools.RevitPlugin.Resources.Resources.SplittPipes;
    this.CancelButton.Content = Alrilin.Tools.RevitPlugin.Resources.Resources.Cancel;
  }

  private void SplittButton_Click(object sender, RoutedEventArgs e) {
    // Enter presses Split without the box losing focus, so the range is checked here too.
    if (!IsValidTextLength(PipeLengthText.Text)) {
      // An out-of-range value only tints the box, and the dialog stays open.
      this.PipeLengthText.Background = Brushes.MistyRose;
      return;
    }

    var window = Window.GetWindow(this);
    window.DialogResult = true;
    window.Close();
  }

  private void CancelButton_Click(object sender, RoutedEventArgs e) {
    var window = Window.GetWindow(this);
    window.DialogResult = false;
    window.Close();
  }

  /// <summary>
  /// Matches any run of non-digits, so decimal separators and minus signs are rejected too.
  /// </summary>
  private static readonly Regex _regex = new("[^0-9]+");

  private void PipeLengthText_PreviewTextInput(object sender, TextCompositionEventArgs e) {
    // Text is allowed if it completes no regex match
    e.Handled = !IsTextAllowed(e.Text);
  }

  private void PipeLengthText_Pasting(object sender, DataObjectPastingEventArgs e) {
    if (e.DataObject.GetDataPresent(typeof(string))) {
      var text = (string)e.DataObject.GetData(typeof(string));
      // A paste containing non-digits is cancelled here and still goes on to the range check. A
      // digit-only paste is also cancelled when the pasted text on its own falls outside 1000 to
      // 6000.
      if (!IsTextAllowed(text))
        e.CancelCommand();

      if (!IsValidTextLength(text)) {
        e.CancelCommand();
        return;
      }
    }
    else {
      // Non-text pasting is not allowed
      e.CancelCommand();
    }
  }

  private bool IsTextAllowed(string text) {
    return !_regex.IsMatch(text);
  }

  /// <summary>
  /// Marks an out-of-range length and disables Split when focus leaves the box.
  /// </summary>
  private void PipeLengthText_LostFocus(object sender, RoutedEventArgs e) {
    if (!IsValidTextLength(PipeLengthText.Text)) {
      this.PipeLengthText.Background = Brushes.MistyRose;
      this.SplittButton.IsEnabled = false;
    }
    else {
      this.PipeLengthText.Background = Brushes.White;
      this.SplittButton.IsEnabled = true;
    }
  }

  private bool IsValidTextLength(string text) {
    if (double.TryParse(text, out double result)) {
      // Both bounds are inclusive: 1000 and 6000 pass, while 999 and 6001 fail.
      return result is >= 1000 and <= 6000;
    }
    else
      return false;
  }
}
