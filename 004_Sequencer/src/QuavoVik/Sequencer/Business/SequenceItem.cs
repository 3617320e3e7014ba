using System.Globalization;

namespace QuavoVik.Sequencer.Business
{
	/// <summary>
	/// Implements a sequence step.
	/// </summary>
	public class SequenceItem
	{
		/// <summary>
		/// Must match exactly, case included, for a step to count as a restart step.
		/// </summary>
		private const string DurationRestart = "Restart";

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        public string Command { set; get; }

        /// <summary>
        /// Gets or sets the duration.
        /// </summary>
        public string Duration { get; set; }

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		public string Description { get; set; }


		/// <summary>
		/// Constructor.
		/// </summary>
		public SequenceItem()
		{
			// Every field starts empty rather than null, so callers can use string methods on them
			// without null checks.
			Command = string.Empty;
			Duration = string.Empty;
			Description = string.Empty;
		}

		/// <summary>
		/// True if the sequence is executed with "Restart" flag.
		/// </summary>
		public bool IsRestart
		{
			get
			{
				return Duration == DurationRestart;
			}
		}

		/// <summary>
		/// Gets the duration in seconds.
		/// </summary>
		public double DurationSeconds
        {
			// Invariant culture means "1.5" always reads as one and a half seconds, whatever the
			// system locale.
			get
            {
				double result;
				// Text that does not parse, such as "Restart" or an empty duration, gives 0, which
				// means no wait.
				double.TryParse(Duration, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
				return result;
            }
        }
	}
}
