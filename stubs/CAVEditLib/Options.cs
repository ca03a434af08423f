// Stand-in for the COM converter library CAVEditLib: the input and output options of a task.
// It does the work through ffmpeg, so the options are turned into ffmpeg's command-line arguments.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CAVEditLib
{
    /// <summary>
    /// Options of the input file of the next task.
    /// </summary>
    public interface ICInputOptions
    {
        void Init();
        string FileName { get; set; }
        /// <summary>Forced input format; empty lets ffmpeg detect it.</summary>
        string FileFormat { get; set; }
        /// <summary>Where reading starts, in microseconds.</summary>
        long TimeStart { get; set; }
    }

    /// <summary>
    /// Tags written into the output file.
    /// </summary>
    public class CMetaInfo
    {
        public string Title { get; set; }
        public string Author { get; set; }
        public string Copyright { get; set; }
        public string Comment { get; set; }
        public string Album { get; set; }
        public int Year { get; set; }
        public int Track { get; set; }
        public DateTime TimeStamp { get; set; }

        internal CMetaInfo Clone()
        {
            return (CMetaInfo)MemberwiseClone();
        }
    }

    /// <summary>
    /// Options of the output file of the next task. Numbers of 0 or less and empty strings leave
    /// the value to ffmpeg; times are in microseconds.
    /// </summary>
    public interface ICOutputOptions
    {
        void Init();
        string FileName { get; set; }
        /// <summary>The output's file type; the file name already carries its extension.</summary>
        string FileExt { get; set; }
        string FileFormat { get; set; }
        bool CopyTimestamp { get; set; }
        bool DisableAudio { get; set; }
        bool DisableVideo { get; set; }
        bool DisableSubtitle { get; set; }
        /// <summary>Extra options, one "name=value" or "name" a line.</summary>
        string ExtOptions { get; set; }
        string AudioLanguage { get; set; }
        string SubtitleLanguage { get; set; }
        long TimeStart { get; set; }
        long TimeLength { get; set; }
        string VideoCodec { get; set; }
        /// <summary>A preset of the library's own ("libx264-default": libx264's defaults).</summary>
        string VideoPreset { get; set; }
        int VideoBitrate { get; set; }
        string FrameRate { get; set; }
        string FrameSize { get; set; }
        string FrameAspectRatio { get; set; }
        int PadTop { get; set; }
        int PadBottom { get; set; }
        int PadLeft { get; set; }
        int PadRight { get; set; }
        COptionTargetType TargetType { get; set; }
        string AudioCodec { get; set; }
        int AudioBitrate { get; set; }
        int AudioChannels { get; set; }
        int AudioSampleRate { get; set; }
        /// <summary>256 is the source's volume.</summary>
        int AudioVolume { get; set; }
        CMetaInfo Info { get; }
    }

    /// <summary>
    /// The output options as the converter hands them out.
    /// </summary>
    public interface COutputOptions : ICOutputOptions
    {
    }

    internal class CInputOptionsClass : ICInputOptions
    {
        public string FileName { get; set; }
        public string FileFormat { get; set; }
        public long TimeStart { get; set; }

        public void Init()
        {
            FileName = null;
            FileFormat = null;
            TimeStart = 0;
        }

        internal CInputOptionsClass Clone()
        {
            return (CInputOptionsClass)MemberwiseClone();
        }

        /// <summary>
        /// The ffmpeg arguments that open the input.
        /// </summary>
        internal void AddArguments(List<string> args, string fileName)
        {
            if (TimeStart > 0)
                args.AddRange(new[] { "-ss", Seconds(TimeStart) });
            if (!string.IsNullOrEmpty(FileFormat))
                args.AddRange(new[] { "-f", FileFormat });
            args.AddRange(new[] { "-i", fileName });
        }

        internal static string Seconds(long microseconds)
        {
            return (microseconds / 1000000.0).ToString("0.######", CultureInfo.InvariantCulture);
        }
    }

    internal class COutputOptionsClass : COutputOptions
    {
        /// <summary>
        /// Codec names the library knows that this ffmpeg may lack, with the ffmpeg encoder
        /// that does the same work.
        /// </summary>
        private static readonly Dictionary<string, string> _codecSubstitutes = new Dictionary<string, string>
        {
            { "libfaac", "aac" },
            { "libxvid", "mpeg4" },
            { "libopencore_amrnb", "aac" },
        };
        private static HashSet<string> _encoders;

        private CMetaInfo _info = new CMetaInfo();

        public string FileName { get; set; }
        public string FileExt { get; set; }
        public string FileFormat { get; set; }
        public bool CopyTimestamp { get; set; }
        public bool DisableAudio { get; set; }
        public bool DisableVideo { get; set; }
        public bool DisableSubtitle { get; set; }
        public string ExtOptions { get; set; }
        public string AudioLanguage { get; set; }
        public string SubtitleLanguage { get; set; }
        public long TimeStart { get; set; }
        public long TimeLength { get; set; }
        public string VideoCodec { get; set; }
        public string VideoPreset { get; set; }
        public int VideoBitrate { get; set; }
        public string FrameRate { get; set; }
        public string FrameSize { get; set; }
        public string FrameAspectRatio { get; set; }
        public int PadTop { get; set; }
        public int PadBottom { get; set; }
        public int PadLeft { get; set; }
        public int PadRight { get; set; }
        public COptionTargetType TargetType { get; set; }
        public string AudioCodec { get; set; }
        public int AudioBitrate { get; set; }
        public int AudioChannels { get; set; }
        public int AudioSampleRate { get; set; }
        public int AudioVolume { get; set; }
        public CMetaInfo Info { get { return _info; } }

        public COutputOptionsClass()
        {
            Init();
        }

        public void Init()
        {
            FileName = FileExt = FileFormat = ExtOptions = null;
            AudioLanguage = SubtitleLanguage = null;
            VideoCodec = VideoPreset = FrameRate = FrameSize = FrameAspectRatio = AudioCodec = null;
            CopyTimestamp = DisableAudio = DisableVideo = DisableSubtitle = false;
            TimeStart = TimeLength = 0;
            VideoBitrate = AudioBitrate = AudioChannels = AudioSampleRate = 0;
            PadTop = PadBottom = PadLeft = PadRight = 0;
            AudioVolume = 256;
            TargetType = COptionTargetType.tg_OTHERS;
            _info = new CMetaInfo();
        }

        internal COutputOptionsClass Clone()
        {
            var clone = (COutputOptionsClass)MemberwiseClone();
            clone._info = _info.Clone();
            return clone;
        }

        /// <summary>
        /// The ffmpeg arguments that write the output.
        /// </summary>
        internal void AddArguments(List<string> args, string fileName)
        {
            // DVD output is PAL at 25 frames a second or with no rate set, else NTSC.
            if (TargetType == COptionTargetType.OTT_DVD)
                args.AddRange(new[] { "-target", string.IsNullOrEmpty(FrameRate) || FrameRate == "25" ? "pal-dvd" : "ntsc-dvd" });
            if (DisableVideo)
                args.Add("-vn");
            else
                AddVideoArguments(args);
            if (DisableAudio)
                args.Add("-an");
            else
                AddAudioArguments(args, fileName);
            if (DisableSubtitle)
                args.Add("-sn");
            else if (!string.IsNullOrEmpty(SubtitleLanguage))
                args.AddRange(new[] { "-metadata:s:s:0", "language=" + SubtitleLanguage });
            if (CopyTimestamp)
                args.Add("-copyts");
            if (TimeStart > 0)
                args.AddRange(new[] { "-ss", CInputOptionsClass.Seconds(TimeStart) });
            if (TimeLength > 0)
                args.AddRange(new[] { "-t", CInputOptionsClass.Seconds(TimeLength) });
            AddMetadata(args);
            AddExtOptions(args);
            if (!string.IsNullOrEmpty(FileFormat))
                args.AddRange(new[] { "-f", FileFormat });
            args.Add(fileName);
        }

        private void AddVideoArguments(List<string> args)
        {
            string codec = Encoder(VideoCodec);
            if (codec != null)
                args.AddRange(new[] { "-c:v", codec });
            if (codec == "copy")
                return;
            // The library's "libx264-default" preset is libx264's own defaults, so it adds nothing.
            if (VideoBitrate > 0)
                args.AddRange(new[] { "-b:v", VideoBitrate.ToString(CultureInfo.InvariantCulture) });
            if (!string.IsNullOrEmpty(FrameRate))
                args.AddRange(new[] { "-r", FrameRate });
            if (!string.IsNullOrEmpty(FrameAspectRatio))
                args.AddRange(new[] { "-aspect", FrameAspectRatio });
            var filters = new List<string>();
            if (!string.IsNullOrEmpty(FrameSize))
                filters.Add("scale=s=" + FrameSize);
            if (PadTop > 0 || PadBottom > 0 || PadLeft > 0 || PadRight > 0)
                filters.Add(string.Format(CultureInfo.InvariantCulture, "pad=w=iw+{0}:h=ih+{1}:x={2}:y={3}",
                    PadLeft + PadRight, PadTop + PadBottom, PadLeft, PadTop));
            if (filters.Count > 0)
                args.AddRange(new[] { "-vf", string.Join(",", filters) });
        }

        private void AddAudioArguments(List<string> args, string fileName)
        {
            // 3GP's own audio is AMR; without its encoder, AAC, 3GP's other audio, is taken.
            bool isThreeGp = string.IsNullOrEmpty(AudioCodec)
                && fileName.EndsWith(".3gp", StringComparison.OrdinalIgnoreCase);
            string codec = Encoder(isThreeGp ? "libopencore_amrnb" : AudioCodec);
            if (codec != null)
                args.AddRange(new[] { "-c:a", codec });
            if (!string.IsNullOrEmpty(AudioLanguage))
                args.AddRange(new[] { "-metadata:s:a:0", "language=" + AudioLanguage });
            if (codec == "copy")
                return;
            if (AudioBitrate > 0)
                args.AddRange(new[] { "-b:a", AudioBitrate.ToString(CultureInfo.InvariantCulture) });
            if (AudioChannels > 0)
                args.AddRange(new[] { "-ac", AudioChannels.ToString(CultureInfo.InvariantCulture) });
            if (AudioSampleRate > 0)
                args.AddRange(new[] { "-ar", AudioSampleRate.ToString(CultureInfo.InvariantCulture) });
            if (AudioVolume > 0 && AudioVolume != 256)
                args.AddRange(new[] { "-af", "volume=" + (AudioVolume / 256.0).ToString(CultureInfo.InvariantCulture) });
        }

        private void AddMetadata(List<string> args)
        {
            var tags = new Dictionary<string, string>
            {
                { "title", _info.Title }, { "artist", _info.Author }, { "copyright", _info.Copyright },
                { "comment", _info.Comment }, { "album", _info.Album },
                { "date", _info.Year > 0 ? _info.Year.ToString(CultureInfo.InvariantCulture) : null },
                { "track", _info.Track > 0 ? _info.Track.ToString(CultureInfo.InvariantCulture) : null },
                { "creation_time", _info.TimeStamp == default(DateTime) ? null : _info.TimeStamp.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture) },
            };
            foreach (var tag in tags)
                if (!string.IsNullOrEmpty(tag.Value))
                    args.AddRange(new[] { "-metadata", tag.Key + "=" + tag.Value });
        }

        /// <summary>
        /// Each line "name=value" becomes "-name value", "name" becomes "-name". qscale is the
        /// video quality scale; sameq (keep the source's quality) is gone from ffmpeg and the
        /// re-encode takes ffmpeg's defaults instead.
        /// </summary>
        private void AddExtOptions(List<string> args)
        {
            if (string.IsNullOrEmpty(ExtOptions))
                return;
            foreach (string line in ExtOptions.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = line.IndexOf('=');
                string name = (eq < 0 ? line : line.Substring(0, eq)).Trim();
                if (name.Length == 0 || name == "sameq")
                    continue;
                if (name == "qscale")
                    name = "q:v";
                args.Add("-" + name);
                if (eq >= 0)
                    args.Add(line.Substring(eq + 1).Trim());
            }
        }

        /// <summary>
        /// The ffmpeg encoder for a codec name, or null when the name is empty.
        /// </summary>
        private static string Encoder(string codec)
        {
            if (string.IsNullOrEmpty(codec) || codec == "copy")
                return string.IsNullOrEmpty(codec) ? null : codec;
            if (_encoders == null)
            {
                var encoders = new HashSet<string>();
                foreach (string line in FFmpeg.Run("ffmpeg", new[] { "-hide_banner", "-encoders" }).Split('\n'))
                {
                    string[] parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length > 1 && parts[0].Length == 6)
                        encoders.Add(parts[1]);
                }
                _encoders = encoders;
            }
            string substitute;
            if (!_encoders.Contains(codec) && _codecSubstitutes.TryGetValue(codec, out substitute))
                return substitute;
            return codec;
        }
    }
}
