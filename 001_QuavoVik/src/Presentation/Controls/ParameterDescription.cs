using System.Windows;
using System.Windows.Controls;
using QuavoVik.Communication.Diagnostic;

namespace QuavoVik.Presentation.Controls
{
    /// <summary>
    /// Helper class to apply parameter description to parameter editors
    /// </summary>
    public class ParameterDescription
    {
        #region dependency property registration and getter/setter
        /// <summary>
        /// Used to assign parameter description to parameter editor.
        /// </summary>
        public static readonly DependencyProperty ParameterIdProperty = DependencyProperty.RegisterAttached("ParameterId",
                                   typeof(uint),
                                   typeof(ParameterDescription),
                                   new PropertyMetadata((uint)0, OnParameterIdChanged));
        /// <summary>
        /// Assigns value.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetParameterId(UIElement element, uint value)
        {
            // Changing the value runs OnParameterIdChanged, which builds the tooltip.
            element.SetValue(ParameterIdProperty, value);
        }

        /// <summary>
        /// Gets value
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static uint GetParameterId(UIElement element)
        {
            return (uint)element.GetValue(ParameterIdProperty);
        }
        #endregion

        #region private helpers
        /// <summary>
        /// Called when parameter id has been changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void OnParameterIdChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // The cast throws if the property is set on a DependencyObject that is not a
            // FrameworkElement.
            var element = (FrameworkElement)sender;
            uint id = (uint)args.NewValue;

            // 0 is the default and means no description. Resetting to 0 keeps any tooltip already
            // applied.
            if (id > 0)
            {
                CreateParameterDescriptionToolTip(element, id);
            }
        }

        /// <summary>
        /// Creates and applies parameter desciption to element.
        /// </summary>
        private static void CreateParameterDescriptionToolTip(FrameworkElement element, uint parameterId)
        {
            // The description is fetched once, when the id is set, and is not refreshed later.
            var description = ParameterDescriptionService.Instance.GetShortDescription(parameterId, true);

            ToolTipService.SetIsEnabled(element, true);
            ToolTipService.SetInitialShowDelay(element, 1000);
            // Shown on disabled elements as well, so locked editors still explain themselves.
            ToolTipService.SetShowOnDisabled(element, true);
            // big duration needed, otherwise tool tips will flicker
            ToolTipService.SetShowDuration(element, 600000);
            // The show duration above, 600000 ms, is ten minutes. Each id change replaces the
            // tooltip.
            element.ToolTip = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Text = description };
        }
        #endregion
    }
}
