using System.Windows.Input;
using QuavoVik.Presentation.Helpers;
using QuavoVik.Properties;

namespace QuavoVik.Presentation.Dialogs.HelpAbout
{
    /// <summary>
    /// Shows the program's version and copyright.
    /// </summary>
    internal class HelpAboutViewModel : DialogViewModel
    {
        private ICommand _okCommand;

        public HelpAboutViewModel()
            : base("About")
        {
            AddHelpToolBarButton(HelpTopic.About);
            // The version and version type are joined without a separator, so any space must be
            // part of VersionType.
            Version = string.Format("Version {0}{1}", AssemblyInfo.Version, AssemblyInfo.VersionType);
        }

        public string CompanyLogo
        {
            get { return AssemblyInfo.CompanyLogo; }
        }

        public string Copyright
        {
            get { return VersionStrings.Copyright; }
        }

        public ICommand OkCommand
        {
            // The command is created on first read and reused after that.
            get { return _okCommand = _okCommand ?? new BaseCommand(obj => Close(true)); }
        }
    }
}
