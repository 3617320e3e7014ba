/*
 * Stands in for the progress display with no UI. It only records that the run finished and whether
 * the last file type succeeded.
 */
namespace QuavoVik.Update.Business
{
    class MockProgressService : IProgressService
    {
        public bool IsCompleted { get; private set; }
        public bool IsSuccess { get; private set; }

        public void Completed(FileType lastFileType)
        {
            IsCompleted = true;
            // A null last file type gives false, because the null-conditional comparison with
            // Success fails.
            IsSuccess = lastFileType?.UpdateState == UpdateState.Success;
        }

        public void SetProgress(int progressPercent)
        {
        }

        public void SetText(string text)
        {
        }
    }
}
