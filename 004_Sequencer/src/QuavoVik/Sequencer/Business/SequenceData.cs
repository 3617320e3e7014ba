using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuavoVik.Sequencer.Business
{
	/// <summary>
	/// Contains the sequencer data.
	/// </summary>
	public class SequenceData
	{
		/// <summary>
		/// Observable so that list bindings see every add, insert and delete.
		/// </summary>
		private readonly ObservableCollection<SequenceItem> _items;


		/// <summary>
		/// Constructor.
		/// </summary>
		public SequenceData()
		{
			_items = new ObservableCollection<SequenceItem>();
		}

		/// <summary>
		/// Gets all items.
		/// </summary>
		public IList<SequenceItem> Items
		{
			// Returns the live collection rather than a copy, so changes made through it reach
			// bound views as well.
			get { return _items; }
		}

		/// <summary>
		/// Adds an item to the list.
		/// </summary>
		/// <param name="item">Item to be added.</param>
		public void AddItem(SequenceItem item)
		{
			_items.Add(item);
		}

		/// <summary>
		/// Inserts an item to the list.
		/// </summary>
		/// <param name="index">Insert position.</param>
		/// <param name="item">Item to be inserted.</param>
		public void InsertItem(int index, SequenceItem item)
		{
			// An index equal to Count appends; any index outside 0..Count is ignored without an
			// error.
			if (index >= 0 && index <= _items.Count)
			{
				_items.Insert(index, item);
			}
		}

		/// <summary>
		/// Deletes item at given index from the list.
		/// </summary>
		/// <param name="index">Item index.</param>
		public void DeleteItem(int index)
		{
			// Out-of-range indexes are ignored, so deleting from an empty list does nothing.
			if (index >= 0 && index < _items.Count)
			{
				_items.RemoveAt(index);
			}
		}

		/// <summary>
		/// Gets the sequencer count.
		/// </summary>
		public int Count
		{
			get { return _items.Count; }
		}
	}
}
