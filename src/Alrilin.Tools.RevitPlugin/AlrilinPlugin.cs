/*
 * Registers the plugin's ribbon UI inside Revit at startup. OnStartup first sets up file logging
 * and asks the remote client for release notes, which it compares with this assembly's file
 * version. It then picks the UI language from Revit's language and creates one tab whose panels
 * hold import, helper, web, help and update buttons. Each push button points Revit at an action
 * class in this assembly by its full type name. The import panel is kept in a field so the
 * language combobox handler can retitle it after startup, and that combobox switches the data
 * language, not the UI language.
 */
using Autodesk.Revit.UI;
using Alrilin.Tools.RevitPlugin.Actions;
using Alrilin.Tools.RevitPlugin.Actions.AboutAction;
using Alrilin.Tools.RevitPlugin.Actions.FeedbackAction;
using Alrilin.Tools.RevitPlugin.Actions.ImportActions;
using Alrilin.Tools.RevitPlugin.Actions.NumberPipesAction;
using Alrilin.Tools.RevitPlugin.Actions.OpenSiteActions;
using Alrilin.Tools.RevitPlugin.Actions.SplittPipeActions;
using Alrilin.Tools.RevitPlugin.ErrorReport;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ResourceText = Alrilin.Tools.RevitPlugin.Resources.Resources;

namespace Alrilin.Tools.RevitPlugin
{
    /// <summary>
    /// Revit external application entry point: Revit calls OnStartup when it loads the add-in and
    /// OnShutdown when it closes.
    /// </summary>
    public class AlrilinPlugin : IExternalApplication
    {
        /// <summary>
        /// Assigned in AddPanels and used afterwards by AddImportButtons, AddLanguageCombobox and
        /// the combobox handler, so AddPanels must assign it before any of those run.
        /// </summary>
        private RibbonPanel _importPanel;

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication application)
        {
            // Any failure below is logged, shown in an error report dialog and then rethrown, so
            // the exception leaves OnStartup instead of the method returning Succeeded.
            try
            {
                // The logger is set up first so every later step, including the error path, writes
                // to the file; if this call itself throws, the catch block logs through Serilog's
                // previous logger, which by default is silent.
                InitializeLogger();

                Log.Information("Plugin started.");

                var isNewReleaseNotesAvailable = false;
                Model.ReleaseNotes? releaseNotes = null;

                // The release-notes lookup has its own try, so a network or parsing failure only
                // logs an error. It leaves releaseNotes null and the update flag false, and the
                // ribbon is still built.
                try
                {
                    var azureClient = new AzureClient();
                    releaseNotes = azureClient.GetReleaseNotes();

                    if (releaseNotes != null)
                    {
                        // True only when the remote major.minor.build is strictly greater than
                        // this assembly's file version; the revision part is not compared.
                        isNewReleaseNotesAvailable = VersionCheck.IsNewPluginVersionAvailable(
                                        releaseNotes.MajorVersion,
                                        releaseNotes.MinorVersion,
                                        releaseNotes.BuildVersion);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Error while checking the release notes via FTP server.");
                }

                Log.Debug("Show update panel: {result}", isNewReleaseNotesAvailable);

                var tabName = "R. Alrilin AG";

                // Appends " *" to the tab label when an update exists; the update button text gets
                // a matching "* " prefix in AddUpdateButtons.
                if (isNewReleaseNotesAvailable)
                {
                    tabName += " *";
                }

                // The tab must exist before AddPanels creates panels under it, so the same
                // tabName, including any asterisk, is passed on.
                application.CreateRibbonTab(tabName);

                // Must run before AddPanels, because the tooltip image names, the combobox's
                // initial selection, the import panel title and the localized release notes all
                // read LanguageSelector.Instance.UILanguage.
                ReadUILanguage(application);

                AddPanels(application, tabName, releaseNotes, isNewReleaseNotesAvailable);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while starting up the plugin.");
                var errorReportForm = new ErrorReportForm(new ErrorReport.ErrorReport(ex));
                errorReportForm.ShowDialog();
                throw;
            }

            return Result.Succeeded;
        }

        private static void InitializeLogger()
        {
            var configuration = new AppConfiguration("appsettings.json");

            // The setting may hold environment variables such as %APPDATA%, which are expanded
            // here. The result is joined directly to the file name, so it has to end with a
            // directory separator.
            var logFolder = Environment.ExpandEnvironmentVariables(configuration.GetAppSetting(Constants.AppSettingsPluginDirectory));

            // Monthly rolling makes Serilog insert the period into the file name after "Log-", so
            // each month starts a new file. The template writes millisecond timestamps with the
            // offset, a three-letter level and any exception.
            Log.Logger = new Serilog.LoggerConfiguration()
            .WriteTo.File(logFolder + "Alrilin.Tools.RevitPlugin.Log-.txt",
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                rollingInterval: RollingInterval.Month)
            .CreateLogger();
        }

        private static void ReadUILanguage(UIControlledApplication application)
        {
            // Maps Revit's UI language: French goes to FR, Italian to IT, and every other
            // language, English included, to DE.
            if (application.ControlledApplication.Language == Autodesk.Revit.ApplicationServices.LanguageType.French)
            {
                LanguageSelector.Instance.UILanguage = LanguageSelector.Languages.FR;
            }
            else if (application.ControlledApplication.Language == Autodesk.Revit.ApplicationServices.LanguageType.Italian)
            {
                LanguageSelector.Instance.UILanguage = LanguageSelector.Languages.IT;
            }
            else
            {
                LanguageSelector.Instance.UILanguage = LanguageSelector.Languages.DE;
            }
            Log.Debug("Current UI language is: {language}", LanguageSelector.Instance.UILanguage.ToString());
        }

        private void AddPanels(UIControlledApplication application, string tabName, Model.ReleaseNotes? releaseNotes, bool showUpdate)
        {
            // Path of this assembly; Revit loads each button's command class from this file.
            string assemblyFullPath = Assembly.GetExecutingAssembly().Location;
            // Revit's build string, compared later against the remote minimum build to decide
            // whether the data-update button appears.
            string revitVersion = application.ControlledApplication.VersionBuild;

            // Created with the German title; AddLanguageCombobox later retitles it to match the
            // selected language.
            _importPanel = application.CreateRibbonPanel(tabName, ResourceText.ImportDataGerman);
            AddImportButtons(assemblyFullPath, showUpdate, revitVersion);

            Log.Debug("Created import buttons.");

            // Panels are created in this order, and each one is filled with its buttons right
            // after it is created.
            var supportingFunctionsPanel = application.CreateRibbonPanel(
                tabName,
                ResourceText.SupportingFunctions);

            AddAdditionalButtons(supportingFunctionsPanel, assemblyFullPath);

            Log.Debug("Created additional buttons.");

            var webSolutionsPanel = application.CreateRibbonPanel(
                tabName,
                ResourceText.WebSolutions);

            AddWebButtons(webSolutionsPanel, assemblyFullPath);

            Log.Debug("Created web buttons.");

            var helpPanel = application.CreateRibbonPanel(
                tabName,
                ResourceText.Help);
            AddHelpButtons(helpPanel, assemblyFullPath);
            Log.Debug("Created additional buttons.");

            var updatePanel = application.CreateRibbonPanel(
                    tabName,
                    ResourceText.Update);
            AddUpdateButtons(updatePanel, releaseNotes, assemblyFullPath, showUpdate);

            Log.Debug("Created update button.");
        }

        /// <summary>
        /// Builds one push button description. The action type's short name becomes the button's
        /// internal name, which Revit requires to be unique within a panel. type.ToString() gives
        /// the full class name that Revit instantiates from assemblyFullPath when the button is
        /// clicked. Images are resolved by prefixing Constants.ImagePackPath, so "Logo-Search.ico"
        /// becomes ImagePackPath + "Logo-Search.ico".
        /// </summary>
        private PushButtonData GetPushButtonData(string assemblyFullPath, string text, Type type, string toolTip, string imageName, string? tooltipImage = null)
        {
            PushButtonData buttonData = new PushButtonData(
                type.Name,
                text,
                assemblyFullPath,
                type.ToString())
            {
                LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Constants.ImagePackPath + imageName)),
                ToolTip = toolTip
            };

            // The tooltip image is optional; only the product entries in the import pulldown pass
            // one.
            if (tooltipImage != null)
            {
                buttonData.ToolTipImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Constants.ImagePackPath + tooltipImage));
            }

            return buttonData;
        }

        private void AddImportButtons(string assemblyFullPath, bool showUpdate, string revitVersion)
        {
            // One pulldown groups all product import actions; its large image reuses the first
            // product's logo.
            PulldownButtonData pullDownArmaturen = new PulldownButtonData(
                "RNSystems",
                ResourceText.ImportDataPulldownButtonText)
            {
                LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Constants.ImagePackPath + "Logo-Optiarmatur.ico")),
                ToolTip = ResourceText.ImportDataPulldownButtonTooltip
            };

            var armaturenSplitButton = _importPanel.AddItem(pullDownArmaturen) as PulldownButton;
            armaturenSplitButton!.ItemText = ResourceText.ImportDataPulldownButtonText;

            // Every product entry follows the same pattern. The tooltip is the family (or
            // system-and-family) text filled with the product label, then a blank line from the
            // doubled {1} newline, then the product description. The tooltip image is
            // "<label>_<language>.jpg", ending in "_FR.jpg" when the UI language is FR. The
            // language is read only here, so later combobox changes do not swap these images.
            armaturenSplitButton!.AddPushButton(
                                        GetPushButtonData(
                                        assemblyFullPath,
                                        "Optiarmatur",
                                        typeof(ImportArmaturAction),
                                        string.Format("{0}{1}{1}{2}", string.Format(ResourceText.ButtonFamilyTooltip, "Optiarmatur"), Environment.NewLine, ResourceText.ButtonOptiarmaturTooltip),
                                        "Logo-Optiarmatur.ico",
                                        string.Format("{0}_{1}.jpg", "Optiarmatur", LanguageSelector.Instance.UILanguage.ToString())));

            // Entries that import a whole system use ButtonSystemAndFamilyTooltip; the others use
            // ButtonFamilyTooltip.
            armaturenSplitButton!.AddPushButton(
                                        GetPushButtonData(
                                        assemblyFullPath,
                                        "Optipress-Aquaplus",
                                        typeof(ImportAquaplusAction),
                                        string.Format("{0}{1}{1}{2}", string.Format(ResourceText.ButtonSystemAndFamilyTooltip, "Optipress-Aquaplus"), Environment.NewLine, ResourceText.ButtonAquaplusTooltip),
                                        "Logo-Optipress-Aquaplus.ico",
                                        string.Format("{0}_{1}.jpg", "Optipress-Aquaplus", LanguageSelector.Instance.UILanguage.ToString())));

            armaturenSplitButton!.AddPushButton(
                                        GetPushButtonData(
                                        assemblyFullPath,
                                        "Optipress-Therm",
                                        typeof(ImportThermAction),
                                        string.Format("{0}{1}{1}{2}", string.Format(ResourceText.ButtonSystemAndFamilyTooltip, "Optipress-Therm"), Environment.NewLine, ResourceText.ButtonThermTooltip),
                                        "Logo-Optipress-Therm.ico",
                                        string.Format("{0}_{1}.jpg", "Optipress-Therm", LanguageSelector.Instance.UILanguage.ToString())));

            armaturenSplitButton!.AddPushButton(
                                       GetPushButtonData(
                                       assemblyFullPath,
                                       "Optipress-Gaz",
                                       typeof(ImportGazAction),
                                       string.Format("{0}{1}{1}{2}", string.Format(ResourceText.ButtonSystemAndFamilyTooltip, "Optipress-Gaz"), Environment.NewLine, ResourceText.ButtonGazTooltip),
                                       "Logo-Optipress-Gaz.ico",
                                       string.Format("{0}_{1}.jpg", "Optipress-Gaz", LanguageSelector.Instance.UILanguage.ToString())));

            armaturenSplitButton!.AddPushButton(
                                      GetPushButtonData(
                                      assemblyFullPath,
                                      "Optiflex-Profix",
                                      typeof(ImportProfixAction),
                                      string.Format("{0}{1}{1}{2}", string.Format(ResourceText.ButtonFamilyTooltip, "Optiflex-Profix"), Environment.NewLine, ResourceText.ButtonProfixTooltip),
                                      "Logo-Optiflex-Profix.ico",
                                      string.Format("{0}_{1}.jpg", "Optiflex-Profix", LanguageSelector.Instance.UILanguage.ToString())));

            armaturenSplitButton!.AddPushButton(
                                      GetPushButtonData(
                                      assemblyFullPath,
                                      "Optiflex-Flowpress",
                                      typeof(ImportFlowpressAction),
                                      string.Format("{0}{1}{1}{2}", string.Format(ResourceText.ButtonSystemAndFamilyTooltip, "Optiflex-Flowpress"), Environment.NewLine, ResourceText.ButtonFlowpressTooltip),
                                      "Logo-Optiflex-Flowpress.ico",
                                      string.Format("{0}_{1}.jpg", "Optiflex-Flowpress", LanguageSelector.Instance.UILanguage.ToString())));

            armaturenSplitButton!.AddPushButton(
                                       GetPushButtonData(
                                       assemblyFullPath,
                                       "Optifitt-Serra",
                                       typeof(ImportSerraAction),
                                       string.Format("{0}{1}{1}{2}", string.Format(ResourceText.ButtonSystemAndFamilyTooltip, "Optifitt-Serra"), Environment.NewLine, ResourceText.ButtonSerraTooltip),
                                       "Logo-Optifitt-Serra.ico",
                                       string.Format("{0}_{1}.jpg", "Optifitt-Serra", LanguageSelector.Instance.UILanguage.ToString())));

            armaturenSplitButton!.AddPushButton(
                                        GetPushButtonData(
                                        assemblyFullPath,
                                        "Optifitt-Press",
                                        typeof(ImportPressAction),
                                        string.Format("{0}{1}{1}{2}", string.Format(ResourceText.ButtonSystemAndFamilyTooltip, "Optifitt-Press"), Environment.NewLine, ResourceText.ButtonPressTooltip),
                                        "Logo-Optifitt-Press.ico",
                                        string.Format("{0}_{1}.jpg", "Optifitt-Press", LanguageSelector.Instance.UILanguage.ToString())));

            // The search action sits beside the pulldown as its own button on the import panel.
            PushButtonData productSearchButtonData = GetPushButtonData(
                                        assemblyFullPath,
                                        ResourceText.SearchAndImport,
                                        typeof(SearchAndImportAction),
                                        ResourceText.SearchAndImportTooltip,
                                        "Logo-Search.ico");

            _importPanel.AddItem(productSearchButtonData);

            string? minimumVersionBuild = null;

            // Any failure reading the remote minimum build, including a missing key, is swallowed.
            // The value then stays null, which simply leaves out the data-update button below.
            try
            {
                minimumVersionBuild = RemoteSettings.Instance.GetValue(Constants.SettingsMinimumVersionBuild);
            }
            catch (Exception)
            {
            }

            // The data-update button is added only when a minimum build is set, differs from the
            // not-yet-published marker, and Revit's build is at least that minimum. For example,
            // minimum "2024.1.0.0" with Revit "2024.2.0.5" qualifies because the second part 2 is
            // greater than 1.
            if (!String.IsNullOrEmpty(minimumVersionBuild) && minimumVersionBuild != Constants.SettingsFixNotYetPublished
                && VersionCheck.IsRevitVersionNewer(
                    minimumVersionBuild,
                    revitVersion))
            {
                PushButtonData ribbonSynchronizeData = GetPushButtonData(
                        assemblyFullPath,
                        ResourceText.UpdateData,
                        typeof(UpdateDataAction),
                        ResourceText.UpdateDataInProjectInstruction,
                        "Logo-Update.ico");

                PushButton button = _importPanel.AddItem(ribbonSynchronizeData) as PushButton;
                // Enabled exactly when the plugin update button is disabled, so at most one of the
                // two can be clicked.
                button!.Enabled = !showUpdate;
            }

            // Runs last on this panel, so the combobox lands in the slide-out added there.
            this.AddLanguageCombobox();
        }

        private void AddLanguageCombobox()
        {
            // Items added to the panel after AddSlideOut go into its expandable slide-out area
            // rather than the main row.
            _importPanel.AddSlideOut();

            ComboBoxData comboBoxData = new ComboBoxData("Languages");

            ComboBox languageComboBox = _importPanel.AddItem(comboBoxData) as ComboBox;
            // The handler writes DataLanguage and retitles the import panel whenever the selection
            // changes.
            languageComboBox!.CurrentChanged += LanguageComboboxCurrentChanged;
            languageComboBox!.ToolTip = ResourceText.LanguageSelectorTooltip;

            // Member names are the enum names, so the handler can map a selection back by
            // comparing e.NewValue.Name with Languages.X.ToString().
            var germanData = new ComboBoxMemberData(LanguageSelector.Languages.DE.ToString(), ResourceText.German)
            {
                Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Constants.ImagePackPath + "DE.png"))
            };

            var frenchData = new ComboBoxMemberData(LanguageSelector.Languages.FR.ToString(), ResourceText.French)
            {
                Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Constants.ImagePackPath + "FR.png"))
            };

            var italianData = new ComboBoxMemberData(LanguageSelector.Languages.IT.ToString(), ResourceText.Italian)
            {
                Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Constants.ImagePackPath + "IT.png"))
            };

            var germanOption = languageComboBox!.AddItem(germanData);
            var frenchOption = languageComboBox!.AddItem(frenchData);
            var italianOption = languageComboBox!.AddItem(italianData);

            // The initial selection and the panel title follow the UI language chosen in
            // ReadUILanguage. A language outside DE, FR and IT throws, which ends startup through
            // OnStartup's catch.
            if (LanguageSelector.Instance.UILanguage == LanguageSelector.Languages.DE)
            {
                languageComboBox.Current = germanOption;
                _importPanel.Title = ResourceText.ImportDataGerman;
            }
            else if (LanguageSelector.Instance.UILanguage == LanguageSelector.Languages.FR)
            {
                languageComboBox.Current = frenchOption;
                _importPanel.Title = ResourceText.ImportDataFrench;
            }
            else if (LanguageSelector.Instance.UILanguage == LanguageSelector.Languages.IT)
            {
                languageComboBox.Current = italianOption;
                _importPanel.Title = ResourceText.ImportDataItalian;
            }
            else
            {
                throw new NotImplementedException("Unknown language " + LanguageSelector.Instance.UILanguage.ToString());
            }
        }

        /// <summary>
        /// Called by Revit when the user picks another combobox entry. It changes DataLanguage,
        /// which is separate from the UILanguage set at startup, so the tooltips and images already
        /// built stay as they are; only the import panel title changes. A name matching none of the
        /// three languages throws.
        /// </summary>
        private void LanguageComboboxCurrentChanged(object sender, Autodesk.Revit.UI.Events.ComboBoxCurrentChangedEventArgs e)
        {
            if (e.NewValue.Name == LanguageSelector.Languages.DE.ToString())
            {
                LanguageSelector.Instance.DataLanguage = LanguageSelector.Languages.DE;
                _importPanel.Title = ResourceText.ImportDataGerman;
            }
            else if (e.NewValue.Name == LanguageSelector.Languages.FR.ToString())
            {
                LanguageSelector.Instance.DataLanguage = LanguageSelector.Languages.FR;
                _importPanel.Title = ResourceText.ImportDataFrench;
            }
            else if (e.NewValue.Name == LanguageSelector.Languages.IT.ToString())
            {
                LanguageSelector.Instance.DataLanguage = LanguageSelector.Languages.IT;
                _importPanel.Title = ResourceText.ImportDataItalian;
            }
            else
            {
                throw new NotImplementedException("Unknown language " + e.NewValue.Name);
            }
        }

        /// <summary>
        /// Fills the supporting-functions panel with a pulldown holding the single-pipe and
        /// all-pipes splitting actions, followed by standalone numbering and bill-of-materials
        /// buttons.
        /// </summary>
        private void AddAdditionalButtons(RibbonPanel ribbonPanel, string assemblyFullPath)
        {
            // Both pulldown entries below reuse this pulldown's icon.
            PulldownButtonData pullDownSplittPipes = new PulldownButtonData(
                "RNAdditional",
                ResourceText.SplittAllPipes)
            {
                LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Constants.ImagePackPath + "Logo-Ablaengen.ico")),
                ToolTip = ResourceText.SplittPipesTooltip
            };

            var splittPipesSplitButton = ribbonPanel.AddItem(pullDownSplittPipes) as PulldownButton;
            splittPipesSplitButton!.ItemText = ResourceText.SplittPipes;

            splittPipesSplitButton!.AddPushButton(
                                        GetPushButtonData(
                                        assemblyFullPath,
                                        ResourceText.SplittPipe,
                                        typeof(SplittSinglePipeAction),
                                        ResourceText.SplittSinglePipeTooltip,
                                        "Logo-Ablaengen.ico"));

            splittPipesSplitButton!.AddPushButton(
                                        GetPushButtonData(
                                        assemblyFullPath,
                                        ResourceText.SplittAllPipes,
                                        typeof(SplittAllPipesAction),
                                        ResourceText.SplittAllPipeTooltip,
                                        "Logo-Ablaengen.ico"));

            ribbonPanel.AddItem(
                                        GetPushButtonData(
                                        assemblyFullPath,
                                        ResourceText.NumberPipes,
                                        typeof(NumberPipesAction),
                                        ResourceText.NumberPipesTooltip,
                                        "Logo-Numbering.ico"));

            ribbonPanel.AddItem(
                                        GetPushButtonData(
                                        assemblyFullPath,
                                        ResourceText.BillOfMaterials,
                                        typeof(ImportSchedulesAction),
                                        ResourceText.BillOfMaterialsTooltip,
                                        "Logo-BillOfMaterials.ico"));
        }

        /// <summary>
        /// Fills the web panel with one pulldown of three site-opening actions; the pulldown reuses
        /// the configurator logo and has an empty tooltip.
        /// </summary>
        private void AddWebButtons(RibbonPanel ribbonPanel, string assemblyFullPath)
        {
            PulldownButtonData pullDownWebsite = new PulldownButtonData(
                "RNWeb",
                ResourceText.AlrilinWebsite)
            {
                LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Constants.ImagePackPath + "Logo-Alrilin-Configurator.png")),
                ToolTip = string.Empty
            };

            var websitePullDownButton = ribbonPanel.AddItem(pullDownWebsite) as PulldownButton;
            websitePullDownButton!.ItemText = ResourceText.AlrilinWebsite;

            websitePullDownButton!.AddPushButton(
                                        GetPushButtonData(
                                        assemblyFullPath,
                                        ResourceText.OpenConfiguratorSite,
                                        typeof(OpenConfiguratorSiteAction),
                                        ResourceText.OpenConfiguratorSiteToolTip,
                                        "Logo-Alrilin-Configurator.png"));

            websitePullDownButton!.AddPushButton(
                                        GetPushButtonData(
                                        assemblyFullPath,
                                        ResourceText.OpenBIMSite,
                                        typeof(OpenBIMSiteAction),
                                        ResourceText.OpenBIMSiteTooltip,
                                        "Logo-Alrilin.png"));

            websitePullDownButton!.AddPushButton(
                                        GetPushButtonData(
                                        assemblyFullPath,
                                        ResourceText.OpenToolsSite,
                                        typeof(OpenToolsSiteAction),
                                        ResourceText.OpenToolsSiteTooltip,
                                        "Logo-Alrilin.png"));
        }

        /// <summary>
        /// Builds a help pulldown with about, feedback and download entries; all three pass an
        /// empty tooltip and no tooltip image.
        /// </summary>
        private void AddHelpButtons(RibbonPanel helpPanel, string assemblyFullPath)
        {
            PulldownButtonData helpGroupButton = new PulldownButtonData(
                "Help",
                ResourceText.Help)
            {
                LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Constants.ImagePackPath + "Logo-Info.ico")),
                ToolTip = string.Empty
            };

            var helpPullDownButton = helpPanel.AddItem(helpGroupButton) as PulldownButton;
            helpPullDownButton!.ItemText = ResourceText.Help;

            helpPullDownButton!.AddPushButton(
                                        GetPushButtonData(
                                        assemblyFullPath,
                                        ResourceText.AboutThisPlugin,
                                        typeof(AboutAction),
                                        string.Empty,
                                        "Logo-Info.ico"));

            helpPullDownButton!.AddPushButton(
                                        GetPushButtonData(
                                        assemblyFullPath,
                                        ResourceText.FeedbackAboutThePlugin,
                                        typeof(FeedbackAction),
                                        string.Empty,
                                        "Logo-Feedback.ico"));

            helpPullDownButton!.AddPushButton(
                                        GetPushButtonData(
                                        assemblyFullPath,
                                        ResourceText.DownloadTeamViewer,
                                        typeof(DownloadTeamViewerAction),
                                        string.Empty,
                                        "TeamViewer.ico"));
        }

        /// <summary>
        /// Builds the single update button. Its tooltip starts with the download description, whose
        /// {0} placeholder receives a newline, and each localized release note follows on its own
        /// line.
        /// </summary>
        private void AddUpdateButtons(RibbonPanel ribbonPanel, Model.ReleaseNotes? releaseNotes, string assemblyFullPath, bool showUpdate)
        {
            var toolTip = string.Format(ResourceText.DownloadUpdateDescription, System.Environment.NewLine);
            var notes = GetNotesLocalized(releaseNotes);

            if (notes != null)
            {
                // For example, notes ["A", "B"] append "A", newline, "B", newline after the
                // description; with no notes the description stands alone.
                notes.ForEach(note =>
                {
                    toolTip += note + System.Environment.NewLine;
                });
            }

            // The "* " prefix and the Enabled flag both follow showUpdate, so without a newer
            // release the button is shown but cannot be clicked.
            string prefix = showUpdate ? "* " : "";
            var updateButton = ribbonPanel.AddItem(
                                        GetPushButtonData(
                                        assemblyFullPath,
                                        prefix + ResourceText.UpdatePlugin,
                                        typeof(UpdatePluginAction),
                                        toolTip,
                                        "Logo-Update.ico")) as PushButton;
            updateButton!.Enabled = showUpdate;
        }

        /// <summary>
        /// Chooses the release notes for the UI language. A null releaseNotes gives an empty list,
        /// but an existing object can still yield null when its list for that language is null,
        /// which is why AddUpdateButtons checks for null. An unknown language throws.
        /// </summary>
        private List<string>? GetNotesLocalized(Model.ReleaseNotes? releaseNotes)
        {
            if (releaseNotes == null)
            {
                return new List<string>();
            }

            if (LanguageSelector.Instance.UILanguage == LanguageSelector.Languages.DE)
            {
                return releaseNotes.NotesDE;
            }
            else if (LanguageSelector.Instance.UILanguage == LanguageSelector.Languages.FR)
            {
                return releaseNotes.NotesFR;
            }
            else if (LanguageSelector.Instance.UILanguage == LanguageSelector.Languages.IT)
            {
                return releaseNotes.NotesIT;
            }
            else
            {
                throw new NotImplementedException("Unknown language " + LanguageSelector.Instance.UILanguage.ToString());
            }
        }
    }
}
