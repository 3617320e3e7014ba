/*
 * Holds the range settings for one chart axis, which start as auto-scaled, linear, from 0 to 100.
 * Update sets all four range values and then raises SettingsChanged once, while setting the
 * properties one by one raises no event.
 */
using System;

namespace QuavoVik.Data
{
    public class AxisSettings
    {
        public bool AutoScale { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public bool IsLog { get; set; }

        public string Name { get; set; }
        public bool AllowLog { get; set; }

        public AxisSettings()
        {
            AutoScale = true;
            Min = 0;
            Max = 100;
            IsLog = false;
        }

        public AxisSettings(string name)
            : this()
        {
            Name = name;
        }

        /// <summary>
        /// Changing the four values together means listeners see a single notification with a
        /// consistent range.
        /// </summary>
        public void Update(bool autoScale, double min, double max, bool isLog)
        {
            AutoScale = autoScale;
            Min = min;
            Max = max;
            IsLog = isLog;
            OnSettingsChanged(EventArgs.Empty);
        }

        public event EventHandler SettingsChanged;

        protected void OnSettingsChanged(EventArgs args)
        {
            SettingsChanged?.Invoke(this, args);
        }
    }
}
