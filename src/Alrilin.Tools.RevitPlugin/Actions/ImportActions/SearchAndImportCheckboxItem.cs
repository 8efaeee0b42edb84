using Alrilin.Shared.WPF;
using Alrilin.Shared.WPF.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Alrilin.Shared.DataContract;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions;

/// <summary>
/// Backs one checkbox row in the selection form and is used for both pipe files and family files.
/// FileInfo is what gets imported when the row is checked. Visibility is switched by the view
/// model's filters, which read the Media and SystemNames lists.
/// </summary>
public class SearchAndImportCheckboxItem : ViewModelBase
{
    private readonly IMessenger _messenger;
    private bool _isChecked;
    private Visibility _visibility;

    public string? Text { get; set; }

    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            _isChecked = value;
            // Only rows with a preview image announce a check. Pipe rows never get a
            // FamilyImageUrl, so checking them leaves the selected family unchanged.
            if (FamilyImageUrl != null)
            {
                _messenger.NotifyColleagues(SearchAndImportForm.MESSAGE_CHECKED, this);
            }

            OnPropertyChanged(nameof(IsChecked));
        }
    }

    public Uri? FamilyImageUrl { get; set; }
    public Uri? FamilyDetailUrl { get; set; }
    public List<string>? Media { get; set; }
    public List<string>? SystemNames { get; set; }

    public Visibility Visibility
    {
        get => _visibility;
        set
        {
            _visibility = value;
            OnPropertyChanged(nameof(Visibility));
        }
    }

    public FileInfo? FileInfo { get; set; }

    public SearchAndImportCheckboxItem(IMessenger messenger)
    {
        Visibility = Visibility.Visible;
        _messenger = messenger;
    }
}
