/*
 * Provides a fixed, lazily built list of audio bitrate choices for the interface, each pairing a
 * display string with a numeric value. Auto comes first with value 0, followed by 32, 64, 128 and
 * 192; the private constructor means no other instances exist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Sytemex.Converter.UI.Model
{
  public class AudioBitrate
  {
    private static AudioBitrate _audioBitrateAuto = new AudioBitrate("Auto", 0);
    private static List<AudioBitrate> _lstAudioBitrates = null;
    private static ReadOnlyCollection<AudioBitrate> _audioBitratesCollections = null;

    /// <summary>
    /// условно в кбит/с
    /// </summary>
    internal int Bitrate { get; private set; }

    /// <summary>
    /// строка в кбит/с, используется для интерфейса программы
    /// </summary>
    public string BitrateString { get; private set; }

    private AudioBitrate(string strBitrate, int bitrate)
    {
      this.Bitrate = bitrate;
      this.BitrateString = strBitrate;
    }

    /// <summary>
    /// Built on first read and then cached; the Auto entry in the list is the same instance
    /// AudioBitrateAuto returns, so reference comparison works.
    /// </summary>
    public static ReadOnlyCollection<AudioBitrate> AudioBitrates
    {
      get
      {
        if (_audioBitratesCollections == null)
        {
          _lstAudioBitrates = GetCollection();
          _audioBitratesCollections = new ReadOnlyCollection<AudioBitrate>(_lstAudioBitrates);
        }

        return _audioBitratesCollections;
      }
    }

    private static List<AudioBitrate> GetCollection()
    {
      return new List<AudioBitrate>() { AudioBitrateAuto
                 , new AudioBitrate("32", 32)
                 , new AudioBitrate("64", 64)
                 , new AudioBitrate("128", 128)
                 , new AudioBitrate("192", 192)
      };
    }

    public static AudioBitrate AudioBitrateAuto
    {
      get { return _audioBitrateAuto; }
    }
  }
}
