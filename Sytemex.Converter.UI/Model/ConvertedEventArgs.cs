/*
 * Event data carrying one boolean outcome of a conversion, fixed at construction and read-only.
 */
using System;

namespace Sytemex.Converter.UI.Model
{
  public class ConvertedEventArgs : EventArgs
  {
    readonly bool _convertedResult;
		public bool ConvertedResult { get { return _convertedResult; } }

    public ConvertedEventArgs(bool result)
    {
      _convertedResult = result;
    }
  }
}
