namespace QuavoVik.Sequencer.Business
{
	/// <summary>
	/// State of a <see cref="SequenceWorker"/>.
	/// </summary>
	public enum SequenceState
	{
		/// <summary>
		/// Sequence not started or stopped.
		/// </summary>
		Ready = 0,

		/// <summary>
		/// Sequence is running.
		/// </summary>
		Running = 1,

		/// <summary>
		/// Sequence is paused.
		/// </summary>
		Paused = 2
	}
}
