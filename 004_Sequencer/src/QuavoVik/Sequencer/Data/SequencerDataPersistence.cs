using System;
using System.IO;
using System.Windows;
using QuavoVik.Sequencer.Business;

namespace QuavoVik.Sequencer.Data
{
	/// <summary>
	/// Implements storing and loading of <see cref="SequenceData"/>.
	/// </summary>
	public class SequencerDataPersistence
	{
		private readonly SequenceData _data;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="data">Sequence data to be loaded into.</param>
		public SequencerDataPersistence(SequenceData data)
		{
			_data = data;
		}


		#region Load

		/// <summary>
		/// Loads a seqeuence from <paramref name="filePath"/> into <see cref="_data"/>.
		/// </summary>
		/// <param name="filePath">File path.</param>
		public void LoadFromFile(string filePath)
		{
			using (StreamReader reader = File.OpenText(filePath))
			{
				Load(reader);
			}
		}

		/// <summary>
		/// Loads a seqeuence from clipboard into <see cref="_data"/>.
		/// </summary>
		public void LoadFromClipboard()
        {
			using (StringReader reader = new StringReader(Clipboard.GetText()))
            {
				Load(reader);
			}
        }

		/// <summary>
		/// Each line becomes one step, appended after any steps already held; the data is not
		/// cleared first.
		/// </summary>
		private void Load(TextReader reader)
		{
			// One-based line number, passed on with every line.
			int lineNumber = 1;
			string line = reader.ReadLine();
			// An empty input adds nothing, and a blank line adds a step whose fields are all
			// empty.
			while (line != null)
			{
				// parse line and add item to sequencer data list
				SequenceItem item = ReadSequencerItem(line, lineNumber);
				_data.AddItem(item);

				line = reader.ReadLine();
				lineNumber++;
			}
		}

		private SequenceItem ReadSequencerItem(string line, int lineNumber)
		{
			// Fields are tab-separated as Command, Duration, Description; missing fields keep
			// their empty defaults and any extra fields are ignored.
			string[] tokens = line.Split('\t');
			SequenceItem item = new SequenceItem();
			if (tokens.Length >= 1)
			{
				item.Command = tokens[0];
			}
			if (tokens.Length >= 2)
			{
				item.Duration = tokens[1];
			}
			if (tokens.Length >= 3)
			{
				item.Description = tokens[2];
			}

			return item;
		}

		#endregion


		#region Save

		/// <summary>
		/// Saves the sequence to <paramref name="filePath"/>.
		/// </summary>
		/// <param name="filePath">File path.</param>
		public void SaveToFile(string filePath)
		{
			using (StreamWriter writer = File.CreateText(filePath))
            {
				Save(writer);
            }
		}

		/// <summary>
		/// Saves the sequence to clipboard.
		/// </summary>
		public void SaveToClipboard()
        {
			// The whole sequence is built in memory first so the clipboard receives it in a single
			// call.
			using (StringWriter writer = new StringWriter())
            {
				Save(writer);

				Clipboard.SetText(writer.ToString());
			}
        }

		/// <summary>
		/// Writes one tab-separated line per step in the same order Load reads them, so a saved
		/// file loads back to the same fields.
		/// </summary>
		private void Save(TextWriter writer)
        {
			foreach (SequenceItem item in _data.Items)
			{
				// A tab inside any field would shift the following fields on the next load.
				string line = string.Format("{0}\t{1}\t{2}", item.Command, item.Duration, item.Description);
				writer.WriteLine(line);
			}
		}

		#endregion
	}
}
