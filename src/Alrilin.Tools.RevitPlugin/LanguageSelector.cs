/*
 * Holds the plugin's UI language and data language in one shared instance, created in the static
 * constructor. Both values are stored in static fields and default to DE, the first enum member.
 * Because setting the UI language also overwrites the data language, a different data language
 * must be set afterwards.
 */
namespace Alrilin.Tools.RevitPlugin
{
    internal sealed class LanguageSelector
    {
        #region ENUM

        internal enum Languages
        {
            DE, FR, IT
        }

        #endregion

        #region VARIABLES

        private static readonly LanguageSelector _instance;

        private static Languages _language;

        private static Languages _dataLanguage;

        #endregion

        #region CONSTRUCTOR

        static LanguageSelector()
        {
            _instance = new LanguageSelector();
        }

        private LanguageSelector()
        {
        }

        #endregion

        #region PROPERTIES

        internal static LanguageSelector Instance
        {
            get
            {
                return _instance;
            }
        }

        internal Languages UILanguage
        {
            get
            {
                return _language;
            }
            set
            {
                _language = value;
                // Any earlier separate DataLanguage choice is lost here.
                DataLanguage = value;
            }
        }

        internal Languages DataLanguage
        {
            get
            {
                return _dataLanguage;
            }
            set
            {
                _dataLanguage = value;
            }
        }

        #endregion
    }
}
