/*
 * Checks a remote XML file for a newer program version, records where that version can be fetched,
 * and downloads it to the temporary folder. CheckUpdates must succeed first, since it fills the
 * new version and download path that DownloadNewVersion requires; the download can run on a
 * separate thread. Failures are not thrown but reported through return values, with the exception
 * kept in LastException. It also opens the product's web pages and social media pages in the
 * default handler.
 */
using System;
using System.Net;
using System.Threading;
using System.Diagnostics;
using System.Xml;           // for XmlTextReader, etc.
using System.IO;            // for Path.GetTempPath
using System.Globalization; // for CultureInfo
using Sytemex.Converter.UI.Utils;

namespace Sytemex.Converter.UI.Model
{
  public class WebManager : IWebManager
  {
    const string PRODUCT_NAME = "videoconverter";

    #region Classwide variables and properties

    private string NewExePath { get; set; }       // path of the file to download
    
    public Version NewExeVersion { get; private set; } // the version that the remote repository has
    
    public Version OldExeVersion { get; private set; } // the version the user has locally
    
    public string DownloadLocation { get; private set; }  // the location of downloaded file
    
    public string Culture { get; private set; } // language of remote product

    public Exception LastException { get; private set;}

    public string HomeUrl
    {
      get
      {
        // With no culture the site root is used; otherwise the culture is added as a path segment.
        return string.IsNullOrEmpty(Culture) 
          ? string.Format(CultureInfo.InvariantCulture, "http://{0}.examplevendor.example", PRODUCT_NAME)
          : string.Format(CultureInfo.InvariantCulture, "http://{0}.examplevendor.example/{1}/", PRODUCT_NAME, Culture);
      }
    }

    public string HelpUrl
    {
      get
      {
        return string.IsNullOrEmpty(Culture)
          ? string.Format(CultureInfo.InvariantCulture, "http://{0}.examplevendor.example", PRODUCT_NAME)
          : string.Format(CultureInfo.InvariantCulture, "http://{0}.examplevendor.example/{1}/support", PRODUCT_NAME, Culture);
      }
    }

    public DateTime LastCheck { get; set; }

    #endregion

    #region Constructor

    public WebManager(string culture, Version currentVersion, DateTime lastCheck)
    {
      NewExePath = null;
      NewExeVersion = null;
      Culture = culture;
      OldExeVersion = currentVersion;
      LastCheck = lastCheck;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Opens the home page
    /// </summary>
    /// <returns>true on success, false on failure</returns>
    public bool OpenHomeUrl()
    {
      try
      {
        // Any failure to start the handler is swallowed and reported as false.
        Process.Start(HomeUrl);
        return (true);
      }
      catch
      {
        return (false);
      }
    }

    /// <summary>
    /// Opens the help page
    /// </summary>
    /// <returns>true on success, false on failure</returns>
    public bool OpenHelpUrl()
    {
      try
      {
        Process.Start(HelpUrl);
        return (true);
      }
      catch
      {
        return (false);
      }
    }

    /// <summary>
    /// Looks for an update
    /// </summary>
    /// <param name="forced">If false, checks lastcheck to see if we've already performed a check today</param>
    /// <returns>Unknown if we don't know yet, 
    /// YourVersionIsAlright if current is OK, 
    /// YourVersionIsOld if there's a new version,
    /// Except if an exception occured
    /// </returns>
    public UpdateCheckStatus CheckUpdates(bool forced)
    {
      string versionpath = String.Format(CultureInfo.InvariantCulture, "https://{0}.examplevendor.example/ver.xml", PRODUCT_NAME);
      
      Logger.Instance.WriteInfo("WebManager.CheckUpdates() path: " + versionpath);

      // Unforced checks run at most once per calendar day; a later call that day returns Unknown
      // without touching the network.
      if ((LastCheck.Date >= System.DateTime.Today) && (forced == false))
      {
        return UpdateCheckStatus.Unknown;
      }

      // Stamped before the request, so a check that fails still counts as today's check.
      LastCheck = System.DateTime.Today;

      try
      {
        using (XmlTextReader xmlInput = new XmlTextReader(versionpath))
        {
          // DTDs in the downloaded XML are rejected, so a document carrying one fails the load and
          // ends in Except.
          xmlInput.DtdProcessing = DtdProcessing.Prohibit;

          //Index the document with the reader--
          XmlDocument doc = new XmlDocument();
          doc.Load(xmlInput);

          //Selects the single node.
          XmlNode oNode = doc.SelectSingleNode("/videoconverter/version");
          // A missing version or distr_path node throws here and is reported as Except, as is a
          // string Version cannot parse; a valid one looks like 2.1.0.5.
          string newexeversion = oNode.InnerText.Trim();
          Logger.Instance.WriteInfo("WebManager.CheckUpdates() new version = " + newexeversion);

          NewExePath = doc.SelectSingleNode("/videoconverter/distr_path").InnerText.Trim();

          NewExeVersion = new Version(newexeversion);

          // Equal versions count as alright, e.g. remote 2.1 against local 2.1; only a strictly
          // greater remote version asks for an update.
          if (NewExeVersion > OldExeVersion)
          {
            return UpdateCheckStatus.YourVersionIsOld;
          }
          else if (NewExeVersion <= OldExeVersion)
          {
            return UpdateCheckStatus.YourVersionIsAlright;
          }
        }
      }
      catch (Exception exc)
      {
        LastException = exc;
        return UpdateCheckStatus.Except;
      }
      return UpdateCheckStatus.Unknown;
    }

    /// <summary>
    /// Download new version of App
    /// </summary>
    /// <returns>true on success, false on failure</returns>
    public bool ThreadDownloadNewVersion()
    {
      // Runs DownloadNewVersion on a new thread and returns true at once; the download's own
      // result is discarded.
      Thread oThread = new Thread(new ParameterizedThreadStart(StartDownloadNewVersion));
      oThread.Start(this);
      return true;
    }

    /// <summary>
    /// Download new version of App
    /// </summary>
    /// <param name="parameter"></param>
    private static void StartDownloadNewVersion(object parameter)
    {
      WebManager wm = (WebManager)parameter;

      wm.DownloadNewVersion();
    }

    /// <summary>
    /// Download new version of App
    /// </summary>
    /// <returns>true on success, false on failure</returns>
    public bool DownloadNewVersion()
    {
      //если нет нужной информации об обновлении то выходим
      if ((NewExeVersion == null) || (NewExePath == null)) return false;

      // The path must be an absolute HTTPS URI; a relative or malformed one makes the Uri
      // constructor throw, and both cases end in the catch with false.
      try
      {
        // The program that is started after the download is taken over HTTPS only.
        if (new Uri(NewExePath).Scheme != Uri.UriSchemeHttps)
          throw new WebException("The new version is not offered over HTTPS: " + NewExePath);

        // The file keeps the remote name and lands in the user's temp folder, e.g. a path ending
        // in setup.exe becomes the temp folder plus setup.exe.
        DownloadLocation = System.IO.Path.GetTempPath() + System.IO.Path.GetFileName(NewExePath);

        int tries = 3;
        long fileSize;
        using (WebClient webClient = new WebClient())
        {
          // A first request only reads the Content-Length header, used below as the expected file
          // size.
          using (webClient.OpenRead(NewExePath))
            fileSize = Convert.ToInt64(webClient.ResponseHeaders["Content-Length"], CultureInfo.InvariantCulture);

          // Makes up to three attempts, each replacing the previous file, until the local length
          // matches; after three mismatches the result is false. An exception in any attempt ends
          // the retries at once.
          while(tries-- > 0) 
          {
            File.Delete(DownloadLocation);
            webClient.DownloadFile(NewExePath, DownloadLocation);

            if (File.Exists(DownloadLocation))
            {
              FileInfo fileInfoLocal = new FileInfo(DownloadLocation);
              if (fileSize == fileInfoLocal.Length)
              {
                return true;
              }
            }
          }
          return false;
        }
      }
      catch (Exception exc)
      {
        LastException = exc;
        return false;
      }
    }
    #endregion

    #region Static methods

    /// <summary>
    /// Static helpers that open fixed social media pages; any failure gives false.
    /// </summary>
    public static bool OpenTwitter()
    {
      try
      {

        Process.Start("http://www.twitter.com/examplevendor");
        return true;

      }
      catch
      {
        return false;
      }
    }
    public static bool OpenFaceBook()
    {
      try
      {

        Process.Start("http://www.facebook.com/examplevendorsoftware");
        return true;

      }
      catch
      {
        return false;
      }
    }
    public static bool OpenYouTube()
    {
      try
      {

        Process.Start("http://www.youtube.com/examplevendorfree");
        return true;

      }
      catch
      {
        return false;
      }
    }

    #endregion
  }
}
