/*
 * Holds the state of the selection form: checkbox rows for pipe and family files, the media and
 * system-name filter lists, the search text and the preview of the selected family. LoadData
 * builds all of this from an extracted data folder. Each filter change reruns FilterFamilies,
 * which only toggles row visibility. Checking a family row sends a message that makes it the
 * selected family, which updates the preview image and detail link. The import command sends the
 * import message back to the form, which then reads the checked rows.
 */
using Alrilin.Shared.Core;
using Alrilin.Shared.DataContract.RevitPlugin;
using Alrilin.Shared.WPF;
using Alrilin.Shared.WPF.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions;

public class SearchAndImportViewModel : ViewModelBase
{
    private readonly IMessenger _messenger;
    /// <summary>
    /// Sequence number of the latest search-text timer; FamilySearchText compares against it.
    /// </summary>
    private int _timerCounter;
    private Timer? _timer;
    private ObservableCollection<SearchAndImportCheckboxItem>? _pipeItems;
    private ObservableCollection<SearchAndImportCheckboxItem>? _familyItems;
    private SearchAndImportCheckboxItem? _familySelectedItem;
    private ObservableCollection<string>? _systemNames;
    private string? _systemNamesSelectedItem;
    private ObservableCollection<string>? _media;
    private string? _mediaSelectedItem;
    private string? _familySearchText;
    private bool _selectAll;
    private Uri? _familyDetailUrl;
    /// <summary>
    /// Default image shown until a selected family replaces it.
    /// </summary>
    private Uri? _familyPreview = new($"{Constants.ImagePackPath}Preview.png");

    public ObservableCollection<SearchAndImportCheckboxItem>? PipeItems
    {
        get => _pipeItems;
        set
        {
            _pipeItems = value;
            OnPropertyChanged(nameof(PipeItems));
        }
    }

    public ObservableCollection<SearchAndImportCheckboxItem>? FamilyItems
    {
        get => _familyItems;
        set
        {
            _familyItems = value;
            OnPropertyChanged(nameof(FamilyItems));
        }
    }

    public SearchAndImportCheckboxItem? FamilySelectedItem
    {
        get => _familySelectedItem;
        set
        {
            _familySelectedItem = value;
            OnPropertyChanged(nameof(FamilySelectedItem));
            FamilyPreview = _familySelectedItem!.FamilyImageUrl;
            FamilyDetailUrl = _familySelectedItem!.FamilyDetailUrl;
        }
    }

    public ObservableCollection<string>? SystemNames
    {
        get => _systemNames;
        set
        {
            _systemNames = value;
            OnPropertyChanged(nameof(SystemNames));
        }
    }

    public string? SystemNamesSelectedItem
    {
        get => _systemNamesSelectedItem;
        set
        {
            _systemNamesSelectedItem = value;
            OnPropertyChanged(nameof(SystemNamesSelectedItem));
            FilterFamilies();
        }
    }

    public ObservableCollection<string>? Media
    {
        get => _media;
        set
        {
            _media = value;
            OnPropertyChanged(nameof(Media));
        }
    }

    public string? MediaSelectedItem
    {
        get => _mediaSelectedItem;
        set
        {
            _mediaSelectedItem = value;
            OnPropertyChanged(nameof(MediaSelectedItem));
            FilterFamilies();
        }
    }

    public string? FamilySearchText
    {
        get => _familySearchText;
        set
        {
            _familySearchText = value;
            OnPropertyChanged(nameof(FamilySearchText));
            var dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            var timerCallback = new TimerCallback(state => dispatcher.InvokeAsync(() =>
            {
                // Each keystroke starts a one-second timer that carries its own sequence number.
                // Only the timer matching the latest counter filters, so typing a, b, c filters
                // once, with timer 3, on the UI thread that the search text was typed on.
                if (_timerCounter == (int)state!)
                {
                    FilterFamilies();
                }
            }));
            // The latest timer is kept, so it is not collected before it fires.
            _timer = new System.Threading.Timer(timerCallback, ++_timerCounter, 1000, Timeout.Infinite);
        }
    }

    public bool SelectAll
    {
        get => _selectAll;
        set
        {
            _selectAll = value;
            OnPropertyChanged(nameof(SelectAll));
            _familyItems!.ToList().ForEach(i => { i.IsChecked = false; });
            if (value)
            {
                _familyItems!.Where(i => i.Visibility == Visibility.Visible).ToList().ForEach(i => { i.IsChecked = true; });
            }

            FamilyItems = new ObservableCollection<SearchAndImportCheckboxItem>(_familyItems!);
        }
    }

    public Uri? FamilyPreview
    {
        get => _familyPreview;
        set
        {
            _familyPreview = value;
            OnPropertyChanged(nameof(FamilyPreview));
        }
    }

    public Uri? FamilyDetailUrl
    {
        get => _familyDetailUrl;
        set
        {
            _familyDetailUrl = value;
            OnPropertyChanged(nameof(FamilyDetailUrl));
        }
    }

    public ICommand ImportCommand =>
        new CommandHandler(p =>
        {
            _messenger.NotifyColleagues(SearchAndImportForm.MESSAGE_IMPORT);
        },
        p => PipeItems != null && FamilyItems != null && (PipeItems.Any(i => i.IsChecked) || FamilyItems.Any(i => i.IsChecked)));
    public ICommand ShowDetailCommand => new CommandHandler(p =>
    {
        Process.Start(new ProcessStartInfo
        {
            FileName = FamilyDetailUrl?.ToString() + Constants.TrackingCode.Replace("?", "&"),
            UseShellExecute = true
        });
    }, p => FamilySelectedItem != null);

    public SearchAndImportViewModel(IMessenger messenger)
    {
        _messenger = messenger;
        // Rows send this message from their IsChecked setter, so checking a family selects it for
        // the preview.
        _messenger.Register<SearchAndImportCheckboxItem>(SearchAndImportForm.MESSAGE_CHECKED,
            checkbox => { FamilySelectedItem = checkbox; });
    }

    internal void LoadData(string extractDirectory)
    {
        var dataDirectory = new DirectoryInfo(extractDirectory);

        // PipeItems
        var pipeFiles = dataDirectory.GetFiles("*.rte", SearchOption.TopDirectoryOnly).ToList();
        var pipeItems = new List<SearchAndImportCheckboxItem>();
        pipeFiles.ForEach(p => { pipeItems.Add(new SearchAndImportCheckboxItem(_messenger) { Text = p.Name, FileInfo = p }); });
        PipeItems = new ObservableCollection<SearchAndImportCheckboxItem>(pipeItems);

        var serializer = new JsonModelSerializer();
        var familyItems = new List<SearchAndImportCheckboxItem>();
        var media = new List<string>();
        var systemNames = new List<string>();
        dataDirectory.GetFiles("*.rfa", SearchOption.AllDirectories).ToList().ForEach(f =>
        {
            // Families are keyed by file name. When the same name appears in several folders, the
            // first file found wins and only its metadata is used.
            if (!familyItems.Any(i => i.Text == f.Name))
            {
                // Each family has a JSON file at the same path with .rfa replaced by .json. Its
                // media and system names feed both the row and the filter lists.
                var additionalData = serializer.DeSerializeObject<FamilyAdditionalData>(f.FullName.Replace(".rfa", ".json"));
                familyItems.Add(new SearchAndImportCheckboxItem(_messenger)
                {
                    Text = f.Name,
                    FileInfo = f,
                    FamilyImageUrl = additionalData.ProductImageUrl,
                    FamilyDetailUrl = additionalData.ProductDetailUrl,
                    Media = additionalData.Media,
                    SystemNames = additionalData.SystemNames
                });
                media.AddRange(additionalData.Media);
                systemNames.AddRange(additionalData.SystemNames);
            }
        });

        FamilyItems = new ObservableCollection<SearchAndImportCheckboxItem>(familyItems);
        // Sorting before Distinct gives alphabetical lists without duplicates; for example, Water,
        // Air, Water becomes Air, Water.
        Media = new ObservableCollection<string>(media.OrderBy(i => i).Distinct());
        SystemNames = new ObservableCollection<string>(systemNames.OrderBy(i => i).Distinct());

        // Show 1st item
        if (FamilyItems.Any())
        {
            // Selecting the first family fills the preview and detail link before the user clicks
            // anything.
            FamilySelectedItem = FamilyItems.First();
        }
    }

    /// <summary>
    /// Every row is made visible, then each active filter hides the rows that fail it, so all
    /// filters must pass together. For example, with media Water and search text "val", a Water
    /// family named Pump.rfa is hidden by the text test. The text test ignores case, and an empty
    /// filter is skipped. Replacing the collection raises the change so the list redraws.
    /// </summary>
    private void FilterFamilies()
    {
        if (FamilyItems == null)
        {
            return;
        }

        _familyItems!.ToList().ForEach(i => { i.Visibility = Visibility.Visible; });

        if (!string.IsNullOrEmpty(MediaSelectedItem))
        {
            _familyItems!.Where(i => !i.Media!.Contains(MediaSelectedItem)).ToList().ForEach(i => { i.Visibility = Visibility.Hidden; });
        }

        if (!string.IsNullOrEmpty(SystemNamesSelectedItem))
        {
            _familyItems!.Where(i => !i.SystemNames!.Contains(SystemNamesSelectedItem)).ToList().ForEach(i => { i.Visibility = Visibility.Hidden; });
        }

        if (!string.IsNullOrEmpty(FamilySearchText))
        {
            _familyItems!.Where(i => !i.Text!.ToLower().Contains(FamilySearchText.ToLower())).ToList().ForEach(i => { i.Visibility = Visibility.Hidden; });
        }

        FamilyItems = new ObservableCollection<SearchAndImportCheckboxItem>(_familyItems!);
    }
}
