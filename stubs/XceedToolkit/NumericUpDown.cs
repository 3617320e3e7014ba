// Stand-in for the numeric up-down boxes of the Xceed WPF toolkit (Xceed.Wpf.Toolkit), which no
// registry serves: a text box for a number within Minimum and Maximum, stepped by Increment.
using System;
using System.Globalization;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Text box for a number. Typed text that parses becomes Value at once; Up and Down step Value
    /// by Increment; Value stays within Minimum and Maximum and is null while the box is empty.
    /// On losing focus the box shows Value again.
    /// </summary>
    public abstract class NumericUpDown<T> : TextBox where T : struct, INumber<T>, IMinMaxValue<T>
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(T?), typeof(NumericUpDown<T>), new FrameworkPropertyMetadata(
                null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceToLimits));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(T), typeof(NumericUpDown<T>), new PropertyMetadata(T.MinValue, OnLimitChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(T), typeof(NumericUpDown<T>), new PropertyMetadata(T.MaxValue, OnLimitChanged));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            "Increment", typeof(T), typeof(NumericUpDown<T>), new PropertyMetadata(T.One));

        private bool _syncing;

        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public T Minimum
        {
            get { return (T)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public T Maximum
        {
            get { return (T)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public T Increment
        {
            get { return (T)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var upDown = (NumericUpDown<T>)d;
            if (!upDown._syncing)
            {
                upDown.ShowValue();
            }
        }

        private static object CoerceToLimits(DependencyObject d, object baseValue)
        {
            var upDown = (NumericUpDown<T>)d;
            var value = (T?)baseValue;
            if (value == null)
            {
                return null;
            }
            return T.Max(upDown.Minimum, T.Min(upDown.Maximum, value.Value));
        }

        private static void OnLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private void ShowValue()
        {
            _syncing = true;
            Text = Convert.ToString(Value, CultureInfo.CurrentCulture);
            _syncing = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!_syncing)
            {
                _syncing = true;
                if (T.TryParse(Text, CultureInfo.CurrentCulture, out T value))
                {
                    Value = value;
                }
                else if (string.IsNullOrWhiteSpace(Text))
                {
                    Value = null;
                }
                _syncing = false;
            }
        }

        /// <summary>
        /// In this stub, stepping comes only from the Up and Down keys. The Xceed control also
        /// steps from its spinner buttons, which this TextBox-based stub does not have.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                T value = Value ?? T.Zero;
                Value = e.Key == Key.Up ? value + Increment : value - Increment;
                e.Handled = true;
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            ShowValue();
            base.OnLostFocus(e);
        }
    }
}
