/*
 * Receives status text, percentage progress and a completion notice during an update run.
 */
namespace QuavoVik.Update.Business
{
    internal interface IProgressService
    {
        void SetText(string text);
        void SetProgress(int progressPercent);

        /// <summary>
        /// The argument is the last item processed, null if none ran.
        /// </summary>
        void Completed(FileType lastFileType);
    }
}
