using System;
using System.IO;
using QuavoVik.Presentation.Dialogs.Help;

namespace QuavoVik.Presentation.Dialogs
{
    /// <summary>
    /// Shows the help page of a topic from the installed manual, or offers to install the manual
    /// when it is missing.
    /// </summary>
    internal static class WebHelp
    {
        /// <summary>
        /// The manual is installed into this folder beside the program, which the help server
        /// serves.
        /// </summary>
        private const string PathHelp = "Help";

        public static bool IsHelpAvailable()
        {
            return Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PathHelp));
        }

        /// <summary>
        /// Each topic has the page "&lt;topic&gt;.htm", e.g. "MainNormal.htm".
        /// </summary>
        public static void ShowHelpTopic(HelpTopic topic)
        {
            if (!IsHelpAvailable())
            {
                DialogFactory.Instance.Show(DialogType.HelpNotAvailable, null, null);
            }

            if (IsHelpAvailable())
            {
                var viewModel = new HelpViewModel();
                DialogFactory.Instance.ShowHelp(viewModel);
                viewModel.Navigate(topic + ".htm");
            }
        }
    }
}
