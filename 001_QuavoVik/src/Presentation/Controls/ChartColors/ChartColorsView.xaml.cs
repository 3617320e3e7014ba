/*
 * Provides the view models behind the chart colour editor and its code-behind. Each item carries a
 * display name and a colour. Setting an item's colour stores it and passes it to a callback
 * supplied at creation, so the owner can apply the change. The list view model only holds the
 * items for binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QuavoVik.Presentation.ViewModels;

// ReSharper disable PossibleNullReferenceException

namespace QuavoVik.Presentation.Controls.ChartColors
{
    internal class ChartColorItemViewModel
    {
        private Color _color;
        private readonly Action<Color> _updateAction;

        public string Name { get; private set; }

        /// <summary>
        /// Setting the initial colour here does not run the callback, which is called only when the
        /// Color property is assigned.
        /// </summary>
        public ChartColorItemViewModel(string name, Color color, Action<Color> updateAction)
        {
            Name = name;
            _color = color;
            _updateAction = updateAction;
        }

        public Color Color
        {
            get
            {
                return _color;
            }

            set
            {
                _color = value;
                _updateAction?.Invoke(_color);
            }
        }
    }

    internal class ChartColorsViewModel : BaseViewModel
    {
        public System.Collections.Generic.IEnumerable<ChartColorItemViewModel> Items { get; private set; }

        public ChartColorsViewModel(System.Collections.Generic.IEnumerable<ChartColorItemViewModel> items)
        {
            Items = items;
        }
    }

    /// <summary>
    /// Interaction logic for ChartColorsView.xaml
    /// </summary>
    public partial class ChartColorsView
    {
        /// <summary>
        /// InitializeComponent loads the XAML layout and must run before the view is used.
        /// </summary>
        public ChartColorsView()
        {
            InitializeComponent();
        }
    }
}
