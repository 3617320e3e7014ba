/*
 * Backs the summary shown after an update. The constructor picks the success or failure icon path
 * from the flag, stores the message, and builds a single toolbar button whose command asks the
 * report service to show the report. The command is created on first read and reused after that.
 */
using System.Collections.Generic;
using System.Windows.Input;
using QuavoVik.Update.Business.Report;
using QuavoVik.Update.Presentation.ToolBarButton;

namespace QuavoVik.Update.Presentation.Summary
{
    /// <summary>
    /// ViewModel of summary view which is shown after update.
    /// </summary>
    class SummaryViewModel
    {
        private const string ImageSuccess = "/CPA4.Update;component/Presentation/Icons/SuccessIcon.png";
        private const string ImageFailure = "/CPA4.Update;component/Presentation/Icons/FailureIcon.png";

        private readonly IReportService _reportService;

        private readonly List<ToolBarButtonViewModel> _toolBarButtons;

        public string Image { get; private set; }

        public string Message { get; private set; }

        public SummaryViewModel(IReportService reportService, bool success, string message)
        {
            _reportService = reportService;

            _toolBarButtons = new List<ToolBarButtonViewModel>();
            // Reading ShowReportCommand here makes the lazy getter create the command during
            // construction.
            _toolBarButtons.Add(new ToolBarButtonViewModel("Show Report", ShowReportCommand, ToolbarButtonImage.Report));

            Image = success ? ImageSuccess : ImageFailure;
            Message = message;
        }

        public IEnumerable<ToolBarButtonViewModel> ToolBarButtons
        {
            get { return _toolBarButtons; }
        }

        private ICommand _showReportCommand;
        private ICommand ShowReportCommand
        {
            get
            {
                if (_showReportCommand == null)
                {
                    // The predicate always returns true, so the command itself never reports that
                    // it cannot run.
                    _showReportCommand = new BaseCommand(ShowReport, canExecute => true);
                }
                return _showReportCommand;
            }
        }

        private void ShowReport(object args)
        {
            _reportService.ShowReport();
        }
    }
}
