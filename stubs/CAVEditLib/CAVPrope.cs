// Stand-in for the COM converter library CAVEditLib: the probe that reads a media file's streams.
// It does the work through ffprobe, and grabs a frame at the seek time with one ffmpeg run.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace CAVEditLib
{
    /// <summary>
    /// The whole file: duration in microseconds and its tags.
    /// </summary>
    public class CFileStreamInfo
    {
        public long Duration { get; internal set; }
        public string Title { get; internal set; }
        public string Author { get; internal set; }
        public string Copyright { get; internal set; }
        public string Comment { get; internal set; }
        public string Album { get; internal set; }
        public int Year { get; internal set; }
        public int Track { get; internal set; }
    }

    public class CVideoStreamInfo
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public int BitRate { get; internal set; }
    }

    public class CAudioStreamInfo
    {
        public string CodecName { get; internal set; }
        public int BitRate { get; internal set; }
        public int SampleRate { get; internal set; }
        public int Channels { get; internal set; }
        public string Language { get; internal set; }
    }

    public class CSubtitleStreamInfo
    {
        public string Language { get; internal set; }
    }

    /// <summary>
    /// The frame last decoded.
    /// </summary>
    public class CFrameInfo
    {
        public CPictureType PictureType { get; internal set; }
    }

    /// <summary>
    /// Reads one media file at a time. When the file lacks a stream of a kind, its first-stream
    /// info is empty (zeros) and its first-stream index is -1.
    /// </summary>
    public interface ICAVPrope
    {
        bool LoadFile(string fileName, string forceFormat);
        void CloseFile();
        string LastErrMsg { get; }
        string FileName { get; }
        string ForceFormat { get; }
        string FormatName { get; }
        CFileStreamInfo FileStreamInfo { get; }
        int VideoStreamCount { get; }
        int AudioStreamCount { get; }
        int SubtitleStreamCount { get; }
        CVideoStreamInfo FirstVideoStreamInfo { get; }
        CAudioStreamInfo FirstAudioStreamInfo { get; }
        int FirstAudioStreamIndex { get; }
        int FirstSubtitleStreamIndex { get; }
        CAudioStreamInfo get_AudioStreamInfos(int index);
        CSubtitleStreamInfo get_SubtitleStreamInfos(int index);
        /// <summary>
        /// Keeps a time in microseconds for Decode; false when no file is loaded or the time lies
        /// outside its duration. Every flag seeks the same way.
        /// </summary>
        bool Seek(long time, CSeekFlag flag);
        /// <summary>Decodes the frame at the seek time (one frame, whatever the count).</summary>
        bool Decode(int count);
        CFrameInfo FrameInfo { get; }
        /// <summary>The decoded frame as an OLE picture; null when nothing is decoded.</summary>
        object CurrentPicture { get; }
    }

    internal class CAVPrope : ICAVPrope
    {
        private readonly List<CVideoStreamInfo> _videoStreams = new List<CVideoStreamInfo>();
        private readonly List<CAudioStreamInfo> _audioStreams = new List<CAudioStreamInfo>();
        private readonly List<CSubtitleStreamInfo> _subtitleStreams = new List<CSubtitleStreamInfo>();
        private int _firstAudioStreamIndex = -1;
        private int _firstSubtitleStreamIndex = -1;
        private long _seekTime;
        private Image _picture;

        public string LastErrMsg { get; private set; }
        public string FileName { get; private set; }
        public string ForceFormat { get; private set; }
        public string FormatName { get; private set; }
        public CFileStreamInfo FileStreamInfo { get; private set; }

        public CAVPrope()
        {
            CloseFile();
        }

        /// <summary>
        /// Runs ffprobe on the file; false with LastErrMsg set when it can't be read.
        /// </summary>
        public bool LoadFile(string fileName, string forceFormat)
        {
            CloseFile();
            var args = new List<string> { "-v", "error", "-show_format", "-show_streams", "-of", "flat" };
            if (!string.IsNullOrEmpty(forceFormat))
                args.AddRange(new[] { "-f", forceFormat });
            args.Add(fileName);
            string output, error;
            try
            {
                output = FFmpeg.Run("ffprobe", args, out error);
            }
            catch (Exception ex)
            {
                output = null;
                error = ex.Message;
            }
            if (output == null)
            {
                LastErrMsg = string.IsNullOrEmpty(error) ? "Could not read " + fileName : error;
                return false;
            }
            Dictionary<string, string> values = ParseFlat(output);
            FileName = fileName;
            ForceFormat = forceFormat;
            FormatName = Get(values, "format.format_name").Split(',')[0];
            FileStreamInfo = new CFileStreamInfo
            {
                Duration = (long)(ToDouble(Get(values, "format.duration")) * 1000000),
                Title = Get(values, "format.tags.title"),
                Author = Get(values, "format.tags.artist"),
                Copyright = Get(values, "format.tags.copyright"),
                Comment = Get(values, "format.tags.comment"),
                Album = Get(values, "format.tags.album"),
                Year = ToInt(Get(values, "format.tags.date")),
                Track = ToInt(Get(values, "format.tags.track")),
            };
            for (int i = 0; values.ContainsKey("streams.stream." + i + ".index"); i++)
                AddStream(values, "streams.stream." + i + ".", i);
            return true;
        }

        public void CloseFile()
        {
            FileName = ForceFormat = FormatName = string.Empty;
            FileStreamInfo = new CFileStreamInfo();
            _videoStreams.Clear();
            _audioStreams.Clear();
            _subtitleStreams.Clear();
            _firstAudioStreamIndex = _firstSubtitleStreamIndex = -1;
            SetPicture(null);
        }

        public int VideoStreamCount { get { return _videoStreams.Count; } }
        public int AudioStreamCount { get { return _audioStreams.Count; } }
        public int SubtitleStreamCount { get { return _subtitleStreams.Count; } }

        public CVideoStreamInfo FirstVideoStreamInfo
        {
            get { return _videoStreams.Count > 0 ? _videoStreams[0] : new CVideoStreamInfo(); }
        }

        public CAudioStreamInfo FirstAudioStreamInfo
        {
            get { return _audioStreams.Count > 0 ? _audioStreams[0] : new CAudioStreamInfo(); }
        }

        public int FirstAudioStreamIndex { get { return _firstAudioStreamIndex; } }
        public int FirstSubtitleStreamIndex { get { return _firstSubtitleStreamIndex; } }

        public CAudioStreamInfo get_AudioStreamInfos(int index)
        {
            return _audioStreams[index];
        }

        public CSubtitleStreamInfo get_SubtitleStreamInfos(int index)
        {
            return _subtitleStreams[index];
        }

        public bool Seek(long time, CSeekFlag flag)
        {
            SetPicture(null);
            if (string.IsNullOrEmpty(FileName) || time < 0 || time > FileStreamInfo.Duration)
                return false;
            _seekTime = time;
            return true;
        }

        /// <summary>
        /// Has ffmpeg write the frame at the seek time to a temporary BMP file and reads it back.
        /// </summary>
        public bool Decode(int count)
        {
            SetPicture(null);
            if (string.IsNullOrEmpty(FileName))
                return false;
            string frameFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bmp");
            var args = new List<string> { "-v", "error", "-nostdin", "-y", "-ss", (_seekTime / 1000000d).ToString("0.######", CultureInfo.InvariantCulture) };
            if (!string.IsNullOrEmpty(ForceFormat))
                args.AddRange(new[] { "-f", ForceFormat });
            args.AddRange(new[] { "-i", FileName, "-frames:v", "1", "-f", "image2", "-c:v", "bmp", frameFile });
            try
            {
                FFmpeg.Run("ffmpeg", args);
                if (!File.Exists(frameFile) || new FileInfo(frameFile).Length == 0)
                    return false;
                using (var frame = new Bitmap(frameFile))
                    SetPicture(new Bitmap(frame));
                return true;
            }
            catch (Exception ex)
            {
                LastErrMsg = ex.Message;
                return false;
            }
            finally
            {
                File.Delete(frameFile);
            }
        }

        public CFrameInfo FrameInfo
        {
            get { return new CFrameInfo { PictureType = _picture == null ? CPictureType.ptUnknown : CPictureType.ptDecoded }; }
        }

        public object CurrentPicture
        {
            get { return _picture == null ? null : PictureHost.ToIPicture(_picture); }
        }

        private void SetPicture(Image picture)
        {
            if (_picture != null)
                _picture.Dispose();
            _picture = picture;
        }

        /// <summary>
        /// Gives access to AxHost's protected conversion of an image into an OLE picture. The class
        /// is never created.
        /// </summary>
        private sealed class PictureHost : AxHost
        {
            private PictureHost()
                : base(Guid.Empty.ToString())
            {
            }

            internal static object ToIPicture(Image picture)
            {
                return GetIPictureDispFromPicture(picture);
            }
        }

        private void AddStream(Dictionary<string, string> values, string prefix, int index)
        {
            string language = Get(values, prefix + "tags.language");
            switch (Get(values, prefix + "codec_type"))
            {
                case "video":
                    _videoStreams.Add(new CVideoStreamInfo
                    {
                        Width = ToInt(Get(values, prefix + "width")),
                        Height = ToInt(Get(values, prefix + "height")),
                        BitRate = ToInt(Get(values, prefix + "bit_rate")),
                    });
                    break;
                case "audio":
                    if (_firstAudioStreamIndex < 0)
                        _firstAudioStreamIndex = index;
                    _audioStreams.Add(new CAudioStreamInfo
                    {
                        CodecName = Get(values, prefix + "codec_name"),
                        BitRate = ToInt(Get(values, prefix + "bit_rate")),
                        SampleRate = ToInt(Get(values, prefix + "sample_rate")),
                        Channels = ToInt(Get(values, prefix + "channels")),
                        Language = language,
                    });
                    break;
                case "subtitle":
                    if (_firstSubtitleStreamIndex < 0)
                        _firstSubtitleStreamIndex = index;
                    _subtitleStreams.Add(new CSubtitleStreamInfo { Language = language });
                    break;
            }
        }

        /// <summary>
        /// Reads ffprobe's flat output, lines of key="value" (tag names in lower case).
        /// </summary>
        private static Dictionary<string, string> ParseFlat(string output)
        {
            var values = new Dictionary<string, string>();
            foreach (string line in output.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq < 0)
                    continue;
                string value = line.Substring(eq + 1).Trim();
                if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
                    value = Unescape(value.Substring(1, value.Length - 2));
                values[line.Substring(0, eq).ToLowerInvariant()] = value;
            }
            return values;
        }

        private static string Unescape(string value)
        {
            var result = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                    i++;
                result.Append(value[i]);
            }
            return result.ToString();
        }

        private static string Get(Dictionary<string, string> values, string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : string.Empty;
        }

        private static double ToDouble(string value)
        {
            double result;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        private static int ToInt(string value)
        {
            string digits = new string(value.TakeWhile(char.IsDigit).ToArray());
            int result;
            return int.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out result) ? result : 0;
        }
    }
}
