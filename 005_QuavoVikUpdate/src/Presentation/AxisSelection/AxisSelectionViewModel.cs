/*
 * Collects which motion-controller axes a ".mc" file applies to. The close command is enabled only
 * when at least one axis is ticked. Closing raises RequestClose, which the view turns into Close.
 */
using System;
using System.Windows.Input;

namespace QuavoVik.Update.Presentation.AxisSelection
{
    class AxisSelectionViewModel

    {
        private ICommand _closeCommand;

        /// <summary>
        /// Set by AxisSelectionView when its DataContext is assigned. If no handler is set, Close
        /// does nothing.
        /// </summary>
        public Action RequestClose;
        

        public bool Axis1Selected { get; set; }
        public bool Axis2Selected { get; set; }
        public bool Axis3Selected { get; set; }

        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new BaseCommand(DoClose, CanClose);
                }
                return _closeCommand;
            }
        }

        private void DoClose(object args)
        {
            Close();
        }

        private bool CanClose(object args)
        {
            // Keeps the dialog open until at least one axis is chosen, so the caller normally gets
            // one or more file types.
            return Axis1Selected || Axis2Selected || Axis3Selected;
        }
        
        private void Close()
        {
            if (RequestClose != null)
            {
                RequestClose();
            }
        }
    }
}
