using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Sytemex.Converter.UI.Utils;
using Sytemex.Converter.UI.ViewModel;

namespace Sytemex.Converter.UI.Model
{
    /// <summary>
    /// One row of the file list: the input file, what the probe read of it, its snapshots and the
    /// state of its conversion.
    /// </summary>
    public class FileForConvert : ViewModelBase
    {
        #region Private fields
        private FileInfo _fileInfo;
        private string _nameVideo;
        private FileInfo _fileInfoWithSubtitle;
        private bool _isContentSubtitle;
        private double _percentConverted;
        private bool _isConverting;
        private bool _isConverted;
        private bool _isErrorConverted;
        private string _errorText;
        private Visibility _splitVisibility = Visibility.Hidden;
        private BitmapImage _pictureVideo;
        private ReadOnlyCollection<BitmapImage> _tapeImages = new ReadOnlyCollection<BitmapImage>(new BitmapImage[0]);
        private bool _isLoadImagesByVideo;
        #endregion

        /// <summary>
        /// The output name starts as the video's title from the shell, else the file name without
        /// its extension. A null file gives an empty row.
        /// </summary>
        public FileForConvert(FileInfo fileInfo)
        {
            _fileInfo = fileInfo;
            if (fileInfo == null)
                return;
            _nameVideo = Helpers.GetVideoNameByFile(fileInfo.FullName);
            if (String.IsNullOrEmpty(_nameVideo))
                _nameVideo = Path.GetFileNameWithoutExtension(fileInfo.Name);
        }

        #region Input file
        public FileInfo FileInfo
        {
            get { return _fileInfo; }
            set
            {
                _fileInfo = value;
                OnPropertyChanged("FileInfo");
                OnPropertyChanged("IsNotEmpty");
            }
        }

        public bool IsNotEmpty
        {
            get { return _fileInfo != null; }
        }

        /// <summary>
        /// The name of the output file, without extension; the user may edit it.
        /// </summary>
        public string NameVideo
        {
            get { return _nameVideo; }
            set
            {
                _nameVideo = value;
                OnPropertyChanged("NameVideo");
            }
        }

        /// <summary>
        /// In microseconds.
        /// </summary>
        public long Duration { get; set; }
        public string FormatVideo { get; set; }
        public string FormatAudio { get; set; }
        public int VideoOriginalWidth { get; set; }
        public int VideoOriginalHeight { get; set; }

        /// <summary>
        /// True when the file holds a subtitle stream or a subtitle file has been chosen for it.
        /// </summary>
        public bool IsContentSubtitle
        {
            get { return _isContentSubtitle || _fileInfoWithSubtitle != null; }
            set
            {
                _isContentSubtitle = value;
                OnPropertyChanged("IsContentSubtitle");
            }
        }

        public FileInfo FileInfoWithSubtitle
        {
            get { return _fileInfoWithSubtitle; }
            set
            {
                _fileInfoWithSubtitle = value;
                OnPropertyChanged("FileInfoWithSubtitle");
                OnPropertyChanged("IsContentSubtitle");
            }
        }
        #endregion

        #region Conversion state
        public FileInfo FileInfoResultConvert { get; set; }

        public double PercentConverted
        {
            get { return _percentConverted; }
            set
            {
                _percentConverted = value;
                OnPropertyChanged("PercentConverted");
            }
        }

        public bool IsConverting
        {
            get { return _isConverting; }
            set
            {
                _isConverting = value;
                OnPropertyChanged("IsConverting");
            }
        }

        /// <summary>
        /// Setting it ends the file's conversion at 100 percent.
        /// </summary>
        public bool IsConverted
        {
            get { return _isConverted; }
            set
            {
                _isConverted = value;
                if (value)
                {
                    IsConverting = false;
                    PercentConverted = 100;
                }
                OnPropertyChanged("IsConverted");
            }
        }

        public bool IsErrorConverted
        {
            get { return _isErrorConverted; }
            set
            {
                _isErrorConverted = value;
                OnPropertyChanged("IsErrorConverted");
            }
        }

        /// <summary>
        /// The message of the last conversion error.
        /// </summary>
        public string ErrorText
        {
            get { return _errorText; }
        }

        public void SetError(string text)
        {
            _errorText = text;
            OnPropertyChanged("ErrorText");
            IsErrorConverted = true;
        }

        /// <summary>
        /// Marks the row that stands for the files being joined.
        /// </summary>
        public Visibility SplitVisibility
        {
            get { return _splitVisibility; }
            set
            {
                _splitVisibility = value;
                OnPropertyChanged("SplitVisibility");
            }
        }
        #endregion

        #region Images
        /// <summary>
        /// The row's image: the file's icon in audio mode, else its first snapshot.
        /// </summary>
        public BitmapImage PictureVideo
        {
            get { return _pictureVideo; }
            set
            {
                _pictureVideo = value;
                OnPropertyChanged("PictureVideo");
            }
        }

        /// <summary>
        /// The snapshots shown in the tape popup.
        /// </summary>
        public ReadOnlyCollection<BitmapImage> TapeImages
        {
            get { return _tapeImages; }
        }

        public void SetImages(BitmapImage[] images)
        {
            _tapeImages = new ReadOnlyCollection<BitmapImage>(images);
            OnPropertyChanged("TapeImages");
            if (images.Length > 0)
                PictureVideo = images[0];
        }

        /// <summary>
        /// True while the snapshots are being read.
        /// </summary>
        public bool IsLoadImagesByVideo
        {
            get { return _isLoadImagesByVideo; }
            set
            {
                _isLoadImagesByVideo = value;
                OnPropertyChanged("IsLoadImagesByVideo");
            }
        }
        #endregion

        /// <summary>
        /// Opens the file in the player the system associates with it.
        /// </summary>
        public void PlayVideo()
        {
            if (_fileInfo == null)
                return;
            try
            {
                Process.Start(_fileInfo.FullName);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteError("FileForConvert.PlayVideo()", "Couldn't open \"" + _fileInfo.FullName + "\"", ex);
            }
        }

        public override string ToString()
        {
            return _fileInfo == null ? string.Empty : _fileInfo.FullName;
        }
    }
}
