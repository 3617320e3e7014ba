using System;
using System.Windows.Input;

namespace QuavoVik.Presentation.Helpers
{
    /// <summary>
    /// Contains a workaround to fix a problem with untranslatable interrogation marks.
    /// </summary>
    /// <remarks>
    /// When this bug is triggered the corresponding Windows Form TextBox text is always a question mark.
    /// This bug can be reproduced when all the following conditions are met.
    ///
    /// 1) Windows 7 Pro with UAC (user account control) is ON
    /// 2) The application is running under Windows 7 64 bit (it doesn't happen on XP)
    /// 3) The administrator user ID is active (this doesn't happen if we run as an standard user)
    /// 4) The System Locale and the Input Language are different
    /// </remarks>
    internal static class LanguageHelper
    {
        /// <summary>
        /// Ensures warning and crash do not occur when the System Locale and the Keyboad language are different.
        /// </summary>
        public static void CheckInputLanguage()
        {
            // Reading the property here makes any ArgumentException happen at this controlled
            // point.
            try
            {
                // This will generate a warining but either way it forces the exception to occur in here rather than in the Toolbar TextBox
                _ = InputLanguageManager.Current.CurrentInputLanguage;
            }
            catch (ArgumentException)
            {
                // Here is the workaround to fix the problem that may cause the Toolbar TextBox to crash the application
                InputLanguageManager.Current.RegisterInputLanguageSource(new MyInputLanguageSource());
            }
        }
    }

    /// <summary>
    /// Input language source that uses the specified culture info.
    /// </summary>
    public class MyInputLanguageSource : IInputLanguageSource
    {
        private System.Globalization.CultureInfo _cultureInfo = System.Globalization.CultureInfo.CurrentCulture;

        public System.Globalization.CultureInfo CurrentInputLanguage
        {
            get { return _cultureInfo; }
            // The setter accepts any culture, including null, without checking it.
            set { _cultureInfo = value; }
        }

        public System.Collections.IEnumerable InputLanguageList
        {
            // The list always contains just the current culture.
            get { return new System.Globalization.CultureInfo[] { _cultureInfo }; }
        }

        public void Initialize()
        {
        }

        public void Uninitialize()
        {
        }
    }
}
