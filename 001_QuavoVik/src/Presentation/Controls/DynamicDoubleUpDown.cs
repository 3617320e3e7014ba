/*
 * Numeric double up-down whose step size follows the precision of its current value, recomputed
 * when the control loads and after each key release, before base key handling.
 */
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace QuavoVik.Presentation.Controls
{
    /// <summary>
    /// Extension of double updown to enable dynamic increments on user input.
    /// </summary>
    class DynamicDoubleUpDown : DoubleUpDown
    {
        public DynamicDoubleUpDown()
        {
            Loaded += OnLoaded;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            AdjustIncrement();
            base.OnKeyUp(e);
        }

        private void OnLoaded(object sender, System.EventArgs args)
        {
            AdjustIncrement();
        }

        private void AdjustIncrement()
        {
            double newIncrement;
            // Scales the absolute value to ten-thousandths, adding half a unit first so it rounds:
            // 2.5 gives 25000, which fails the 10000 test but passes 1000, so the step becomes
            // 0.1; null counts as 0 and gives 1.0.
            var decimalPoints = (long)((System.Math.Abs(Value??0) + 0.00005) * 10000);
            if (decimalPoints % 10000 == 0)
            {
                newIncrement = 1.0;
            }
            else if (decimalPoints % 1000 == 0)
            {
                newIncrement = 0.1;
            }
            else if (decimalPoints % 100 == 0)
            {
                newIncrement = 0.01;
            }
            else if (decimalPoints % 10 == 0)
            {
                newIncrement = 0.001;
            }
            else
            {
                newIncrement = 0.0001;
            }
            Increment = newIncrement;
        }
    }
}
