using System.Globalization;
using Autodesk.Revit.UI;
using ResourceText = Alrilin.Tools.RevitPlugin.Resources.Resources;

namespace Alrilin.Tools.RevitPlugin.Actions
{
    /// <summary>
    /// Base of the ribbon commands: texts in the UI language that LanguageSelector holds.
    /// </summary>
    public abstract class ActionBase
    {
        private static CultureInfo UICulture =>
            CultureInfo.GetCultureInfo(LanguageSelector.Instance.UILanguage.ToString().ToLowerInvariant());

        /// <summary>
        /// Sets the resources to the UI language, so the forms a command opens speak the same
        /// language as its dialogs.
        /// </summary>
        protected void Initialize(ExternalCommandData commandData)
        {
            ResourceText.Culture = UICulture;
        }

        /// <summary>
        /// The resource text of the key in the UI language, with the arguments put into its
        /// placeholders.
        /// </summary>
        protected string GetText(string key, params object[] args)
        {
            return string.Format(ResourceText.ResourceManager.GetString(key, UICulture), args);
        }
    }
}
