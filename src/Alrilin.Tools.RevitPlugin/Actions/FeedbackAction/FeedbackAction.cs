using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Alrilin.Tools.RevitPlugin.ErrorReport;
using Serilog;

namespace Alrilin.Tools.RevitPlugin.Actions.FeedbackAction;

/// <summary>
/// Asks for the user's feedback and, on Send, writes it to a file and uploads it.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class FeedbackAction : ActionBase, IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            Initialize(commandData);
            Log.Information("Execute FeedbackAction");

            var form = new FeedbackForm();
            var window = new Window
            {
                Title = GetText("FeedbackAboutThePlugin"),
                Content = form,
                Width = 400,
                Height = 300,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Icon = BitmapFrame.Create(new Uri(Constants.ImagePackPath + "Logo-Alrilin.ico"))
            };

            // ShowDialog returns null or false when the window closes without Send, and both count
            // as cancelled.
            if (window.ShowDialog() != true)
                return Result.Cancelled;

            // Millisecond precision keeps two sends in a row from writing to the same file name.
            var file = new FileInfo(Path.Combine(Path.GetTempPath(), $"Feedback_{DateTime.Now:yyyyMMdd_HHmmss_fff}.txt"));
            // The version comes first, so every uploaded file says which build it came from.
            File.WriteAllText(file.FullName, $"Plugin version: {VersionCheck.GetPluginFileVersionInfo()}{Environment.NewLine}{form.FeedbackText}");
            new AzureClient().UploadFeedback(file);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Error while sending the feedback.");
            new ErrorReportForm(new ErrorReport.ErrorReport(ex)).ShowDialog();
            throw;
        }

        return Result.Succeeded;
    }
}
