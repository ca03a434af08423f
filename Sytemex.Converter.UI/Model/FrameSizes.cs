/*
 * Keeps a static table of named video frame sizes, filled once by the static constructor and keyed
 * by code. A subset flagged during loading forms the base-format list, and another subset is
 * picked by name for 3GP output. Lookups go by code or by exact width and height; every collection
 * property hands out a new read-only wrapper, so callers cannot change the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace Sytemex.Converter.UI.Model
{
  class FrameSizes
  {
    private static Dictionary<string, FrameSize> _frameSizesByCode;
    private static List<FrameSize> _lstFrameSizesForBaseFormat;

    private static Dictionary<string, FrameSize> FrameSizesByCode { get { return _frameSizesByCode; } }

    #region properties
    /// <summary>
    /// Copies the current values into a new list on every call.
    /// </summary>
    internal static ReadOnlyCollection<FrameSize> FrameSizesAll { get { return new ReadOnlyCollection<FrameSize>(FrameSizesByCode.Values.ToList()); } }

    /// <summary>
    /// Main return frame size list
    /// </summary>
    internal static ReadOnlyCollection<FrameSize> FrameSizesForBaseFormat
    {
      get { return new ReadOnlyCollection<FrameSize>(_lstFrameSizesForBaseFormat); }
    }

    /// <summary>
    /// Return frame size list for all 3gp formats
    /// </summary>
    public static IList<FrameSize> FrameSizes3GP
    {
      get
      {
        // Picks every entry whose code contains CIF in any case: cif, qcif, 4cif, 16cif and sqcif.
        return
          new ReadOnlyCollection<FrameSize>(
            FrameSizesByCode
            .Where(x => x.Key.ToUpperInvariant().Contains("CIF"))
            .Select(x => x.Value)
            .ToArray());
      }
    }

    #endregion properties

    #region constructors

    static FrameSizes()
    {
      _frameSizesByCode = new Dictionary<string, FrameSize>();
      _lstFrameSizesForBaseFormat = new List<FrameSize>();
      // Runs after both collections exist, since every AddFrameSize call writes into them.
      LoadDictionaryItems();
    }

    private static void LoadDictionaryItems()
    {
      // Entries marked true also go into the base-format list, in this order: hd1080, hd720, 4cif,
      // vga, cif, qvga, cga, qcif. Entries with no ratio given get null.
      AddFrameSize("whuxga", 7680, 4800);
      AddFrameSize("whsxga", 6400, 4096);
      AddFrameSize("hsxga", 5120, 4096);
      AddFrameSize("wquxga", 3840, 2400);
      AddFrameSize("wqsxga", 3200, 2048);
      AddFrameSize("qsxga", 2560, 2048);
      AddFrameSize("woxga", 2560, 1600);
      AddFrameSize("qxga", 2048, 1536, FrameRatio.Aspect4x3);
      AddFrameSize("wuxga", 1920, 1200);
      AddFrameSize("hd1080", 1920, 1080, true);
      AddFrameSize("uxga", 1600, 1200, FrameRatio.Aspect4x3);
      AddFrameSize("wsxga", 1600, 1024);
      AddFrameSize("16cif", 1408, 1152);
      AddFrameSize("wxga", 1366, 768);     
      AddFrameSize("sxga", 1280, 1024);
      AddFrameSize("hd720", 1280, 720, FrameRatio.Aspect16x9, true);
      AddFrameSize("xga", 1024, 768, FrameRatio.Aspect4x3);
      AddFrameSize("wvga", 852, 480);
      AddFrameSize("svga", 800, 600, FrameRatio.Aspect4x3);
      AddFrameSize("4cif", 704, 576, true);
      AddFrameSize("vga", 640, 480, FrameRatio.Aspect4x3, true);
      AddFrameSize("ega", 640, 350);
      AddFrameSize("cif", 352, 288, true);
      AddFrameSize("qvga", 320, 240, FrameRatio.Aspect4x3, true);
      AddFrameSize("cga", 320, 200, true);
      AddFrameSize("qcif", 176, 144, true);
      AddFrameSize("qqvga", 160, 120, FrameRatio.Aspect4x3);
      AddFrameSize("sqcif", 128, 96, FrameRatio.Aspect4x3);
    }

    /// <summary>
    /// Add new element
    /// </summary>
    private static void AddFrameSize(string code, int width, int height, bool addToBaseFormatList)
    {
      AddFrameSize(code, width, height, null, addToBaseFormatList);
    }

    /// <summary>
    /// Add new element
    /// </summary>
    private static void AddFrameSize(string code, int width, int height)
    {
      AddFrameSize(code, width, height, null, false);
    }

    /// <summary>
    /// Add new element
    /// </summary>
    private static void AddFrameSize(string code, int width, int height, FrameRatio frameRatio)
    {
      AddFrameSize(code, width, height, frameRatio, false);
    }

    private static void AddFrameSize(string code, int width, int height, FrameRatio frameRatio, bool addToBaseFormatList)
    {
      // A repeated code keeps the first size and ignores the new dimensions, yet if flagged the
      // stored entry is still added to the base list again.
      if (!FrameSizesByCode.ContainsKey(code))
        FrameSizesByCode.Add(code, new FrameSize(code, width, height, frameRatio));

      if (addToBaseFormatList)
        _lstFrameSizesForBaseFormat.Add(FrameSizesByCode[code]);
    }
    #endregion constructors

    #region methods

    /// <summary>
    /// Get frame size item
    /// </summary>
    public static FrameSize GetFrameSize(string code)
    {
      // Returns null rather than throwing for an unknown code.
      if (FrameSizesByCode.ContainsKey(code))
        return FrameSizesByCode[code];

      return null;
    }

    internal static string GetCodeBySize(int width, int height)
    {
      // Matches both dimensions exactly and returns the first hit in enumeration, e.g. 1920x1080
      // gives hd1080, while a size with no entry such as 1000x1000 gives an empty string.
      var found = FrameSizesByCode.Values.Where(x => x.Width == width && x.Height == height).ToArray();
      if (found.Length > 0) return found[0].Code;
      return String.Empty;
    }
    #endregion methods
  }
}
