/*
 * Carries what SequenceWorker.Start runs: the items, the cycle count (-1 loops until stopped) and
 * the retry flag.
 */
namespace QuavoVik.Sequencer.Business
{
	public class SequenceSettings
	{
		public SequenceData Sequence { get; set; }
		public int TargetCycles { get; set; }
		public bool RetryOnError { get; set; }
	}
}
