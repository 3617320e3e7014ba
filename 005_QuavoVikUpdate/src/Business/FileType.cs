/*
 * Holds the state for one kind of update file: its name, extension list, target, error code, and
 * the file chosen for it. It is a bindable view model, so the list view sees changes to FilePath,
 * UpdateState and Image. Setting UpdateState also picks the matching status icon, so callers set
 * only the state. ZipFilePath records the archive a file came from and is empty for a plain file.
 */
using QuavoVik.Update.Presentation;

namespace QuavoVik.Update.Business
{
    public class FileType : BaseViewModel
    {
        /// <summary>
        /// Icon resource paths shown for the Running, Success and Failure states. The None state
        /// shows no icon.
        /// </summary>
        private const string ImageRunning = "/CPA4.Update;component/Presentation/Icons/RunningIcon.png";
        private const string ImageSuccess = "/CPA4.Update;component/Presentation/Icons/SuccessIcon.png";
        private const string ImageFailure = "/CPA4.Update;component/Presentation/Icons/FailureIcon.png";
        
        private string _filePath;
        private string _image;
        private UpdateState _updateState;

        public string Name { get; private set; }
        /// <summary>
        /// Holds one or more extensions separated by semicolons, for example ".mc;.mc1".
        /// UpdateViewModel matches a file's extension against it by substring.
        /// </summary>
        public string Extension { get; private set; }
        public int Target { get; private set; }

        public int ErrorCode { get; private set; }
        public string ZipFilePath { get; set; }

        public FileType(string name, string extension, int target, int errorCode)
        {
            Name = name;
            Extension = extension;
            Target = target;
            ErrorCode = errorCode;
            ZipFilePath = string.Empty;
            _updateState = UpdateState.None;
            _image = string.Empty;
        }

        public string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                OnPropertyChanged(() => FilePath);
            }
        }

        /// <summary>
        /// Setting the state also replaces Image, so the icon in the list always follows the state.
        /// </summary>
        public UpdateState UpdateState
        {
            get { return _updateState;}
            set
            {
                _updateState = value;
                OnPropertyChanged(() => UpdateState);

                switch (value)
                {
                    case UpdateState.None:
                        Image = string.Empty;
                        break;
                    case UpdateState.Running:
                        Image = ImageRunning;
                        break;
                    case UpdateState.Failure:
                        Image = ImageFailure;
                        break;
                    case UpdateState.Success:
                        Image = ImageSuccess;
                        break;
                }
            }
        }

        public string Image
        {
            get { return _image; }
            set
            {
                _image = value;
                OnPropertyChanged(() => Image);
            }
        }
    }
}
