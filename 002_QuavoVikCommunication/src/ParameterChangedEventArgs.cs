/*
 * Carries three independent flags, all false by default, saying which aspects of a parameter
 * changed.
 */
using System;

namespace QuavoVik.Communication
{
  public class ParameterChangedEventArgs : EventArgs
  {
    public bool StateChanged { get; set; }

    public bool LimitsChanged { get; set; }

    public bool AttributesChanged { get; set; }
  }
}
