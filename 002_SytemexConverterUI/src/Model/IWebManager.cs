using System;

namespace Sytemex.Converter.UI.Model
{
  /// <summary>
  /// Update check, download and the product's web pages.
  /// </summary>
  public interface IWebManager
  {
    Version NewExeVersion { get; }
    Version OldExeVersion { get; }
    string DownloadLocation { get; }
    string Culture { get; }
    Exception LastException { get; }
    string HomeUrl { get; }
    string HelpUrl { get; }
    DateTime LastCheck { get; set; }

    bool OpenHomeUrl();
    bool OpenHelpUrl();
    UpdateCheckStatus CheckUpdates(bool forced);
    bool ThreadDownloadNewVersion();
    bool DownloadNewVersion();
  }
}
