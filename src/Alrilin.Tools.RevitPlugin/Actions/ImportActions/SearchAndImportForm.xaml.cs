/*
 * Hosts the selection UI and hands its result back to the command. The constructor sets localized
 * labels and creates one messenger shared with the view model. It registers the import handler,
 * which copies the checked pipe and family files into SelectedPipes and SelectedFamilies and then
 * closes the window with a true result. Data loading is queued rather than run inline: extraction
 * runs as a task, and its continuation fills the view model or shows an error report, resetting
 * the wait cursor either way.
 */
using Alrilin.Shared.WPF;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions;

public partial class SearchAndImportForm : UserControl
{
    internal const string MESSAGE_IMPORT = "IMPORT";
    internal const string MESSAGE_CHECKED = "CHECKED";

    public List<FileInfo> SelectedPipes { get; private set; }
    public List<FileInfo> SelectedFamilies { get; private set; }

    public SearchAndImportForm()
    {
        InitializeComponent();

        // Show mouse cursor for loading data
        Mouse.OverrideCursor = Cursors.Wait;

        // Set labels
        PipesTitle.Content = RevitPlugin.Resources.Resources.SelectPipeSystems;
        FamiliesTitle.Content = RevitPlugin.Resources.Resources.SelectFamilies;
        SystemNamesLabel.Content = $"{RevitPlugin.Resources.Resources.SystemName}:";
        MediaLabel.Content = $"{RevitPlugin.Resources.Resources.Media}:";
        FamilySearchLabel.Content = $"{RevitPlugin.Resources.Resources.Search}:";
        SelectAllCheckbox.Content = RevitPlugin.Resources.Resources.SelectAll;
        OpenDetailsLinkText.Text = RevitPlugin.Resources.Resources.OpenDetailsPage;
        ImportButton.Content = RevitPlugin.Resources.Resources.ImportDataIntoProject;
        CancelButton.Content = RevitPlugin.Resources.Resources.Cancel;
        
        SelectedPipes = new List<FileInfo>();
        SelectedFamilies = new List<FileInfo>();
        var messenger = new Messenger();
        messenger.Register(MESSAGE_IMPORT, () =>
        {
            // The command reads these lists only after the dialog closes. On cancel this handler
            // never runs, so both lists stay empty.
            SelectedPipes.AddRange(((SearchAndImportViewModel)DataContext).PipeItems!.Where(p => p.IsChecked).Select(p => p.FileInfo!).ToList());
            SelectedFamilies.AddRange(((SearchAndImportViewModel)DataContext).FamilyItems!.Where(p => p.IsChecked).Select(p => p.FileInfo!).ToList());
            var window = Window.GetWindow(this)!;
            window.DialogResult = true;
            window.Close();
        });
        DataContext = new SearchAndImportViewModel(messenger);
        string? extractDirectory = null;
        
        // Both the extraction and its continuation use a scheduler taken from the current
        // synchronization context, so they run on the UI thread after the constructor returns.
        // extractDirectory is written by the first task and read by the continuation.
        Task.Factory.StartNew(() => { extractDirectory = new PluginData().ExtractPluginData(); },
                    CancellationToken.None,
                    TaskCreationOptions.None,
                    TaskScheduler.FromCurrentSynchronizationContext())
.ContinueWith(a =>
            {
                // A failed download or extraction is shown, and the lists stay empty.
                if (a.Exception != null)
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                    // The task's exception is an AggregateException, so its inner exception is the
                    // one reported.
                    new ErrorReport.ErrorReportForm(new ErrorReport.ErrorReport(a.Exception.InnerException!)).ShowDialog();
                    return;
                }

                ((SearchAndImportViewModel)DataContext!).LoadData(extractDirectory!);

                // Set back to arrow
                Mouse.OverrideCursor = Cursors.Arrow;
            },
            CancellationToken.None,
            TaskContinuationOptions.None,
            TaskScheduler.FromCurrentSynchronizationContext());
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        var window = Window.GetWindow(this)!;
        // A false result makes the command skip the import.
        window.DialogResult = false;
        window.Close();
    }
}
