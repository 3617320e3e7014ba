using System.Collections.Specialized;
using System.Windows.Controls;

namespace QuavoVik.Presentation.Controls
{
    /// <summary>
    /// Derived from ListBox to automatically scroll to the last item
    /// of a list that has been added.
    /// </summary>
    public class ScrollingListBox : ListBox
    {
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // Reset and remove notifications carry no new items and do not scroll. For several
            // added items, only the last one is brought into view.
            if (e.NewItems != null)
            {
                var count = e.NewItems.Count;
                if (count > 0)
                {
                    ScrollIntoView(e.NewItems[count - 1]);
                }
            }
            base.OnItemsChanged(e);
        }
    }
}
