/*
 * View model for the options window: language choice, version, site and help links, and a theme
 * reset. The chosen language is written to the configuration only on Save and only if it differs
 * from the stored one.
 */
using System;
using System.Windows;
using Sytemex.Converter.UI.Model;
using System.Collections.ObjectModel;

namespace Sytemex.Converter.UI.ViewModel
{
  class OptionsFormVM : ViewModelBase
  {
    private int _height = 474;
    private LanguageTemplate _selectedLanguage;

    private static bool _isVisibleButtonResetTheme;
    private static Visibility _buttonResetThemeVisibility = Visibility.Hidden;

    public OptionsFormVM() { }

    public ReadOnlyCollection<LanguageTemplate> LanguagesList { get { return Languages.LanguagesList; } }

    public string AppVersion { get { return AppVM.AppVersion.ToString(); } }

    public int FormHeight { get { return _height; } }
    /// <summary>
    /// Clips the window to a fixed 455 pixel width and the form height of 474.
    /// </summary>
    public Rect FormClipRectangle { get { return new Rect(0, 0, 455, FormHeight); } }

    public LanguageTemplate SelectedLanguage
    {
      get
      {
        // Loaded from the configured language on first read and kept afterwards.
        if (_selectedLanguage == null)
          _selectedLanguage = Languages.GetLanguage(Config.Instance.ActiveLanguage);

        return _selectedLanguage;
      }
      set
      {
        if (_selectedLanguage == value) return;
        _selectedLanguage = value;
      }
    }

    internal void Save()
    {
      // An unchanged language skips both the change flag and the configuration write.
      if (Sytemex.Converter.UI.Model.Config.Instance.ActiveLanguage != _selectedLanguage.ISOCode)
      {
        Sytemex.Converter.UI.Model.Config.Instance.ActiveLanguage = _selectedLanguage.ISOCode;
        Sytemex.Converter.UI.Model.Config.Instance.HasChanged = true;
        Sytemex.Converter.UI.Model.Config.Instance.Save();
      }
    }

    internal static void LincToSiteEcecuted(Uri uri)
    {
      if (uri == null) return;
      System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uri.AbsoluteUri));
    }

    public string WebSiteLink
    {
      get
      {
        string link = Sytemex.Converter.UI.Properties.Resources.Site;
        // In audio mode the whole link is lowercased before the swap, then the active language
        // code and a slash are appended, e.g. de gives a link ending in de/.
        if (Config.IsAudio) link = link.ToLowerInvariant().Replace("videoconverter", "audioconverter");
        link += Config.Instance.ActiveLanguage + "/";
        return link;
      }
    }

    public string HelpLink
    {
      get
      {
        string link = Sytemex.Converter.UI.Properties.Resources.Help;
        if (Config.IsAudio) link = link.ToLowerInvariant().Replace("videoconverter", "audioconverter");
        // Replaces every /en/ segment with the active code, e.g. /en/ becomes /fr/ for French.
        link = link.Replace("/en/", "/" + Config.Instance.ActiveLanguage + "/");
        return link;
      }
    }

    /// <summary>
    /// Static and without change notification; a binding sees a new value only when it rereads.
    /// </summary>
    public static Visibility ButtonResetThemeVisibility { get { return _buttonResetThemeVisibility; } }
    public static bool IsVisibleButtonResetTheme
    {
      get { return _isVisibleButtonResetTheme; }
      set
      {
        if (_isVisibleButtonResetTheme == value) return;
        _isVisibleButtonResetTheme = value;
        _buttonResetThemeVisibility = value ? Visibility.Visible : Visibility.Hidden;
      }
    }

    internal static void ResetTheme()
    {
      // An empty skin file name is stored, then saved at once.
      Sytemex.Converter.UI.Model.Config.Instance.CurrentSkinFileName = "";
      Sytemex.Converter.UI.Model.Config.Instance.HasChanged = true;
      Sytemex.Converter.UI.Model.Config.Instance.Save();
    }
  }
}
