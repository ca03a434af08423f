/*
 * Keeps the parameters screen's device-selected flag and file-splitting choice in step with shared
 * state, and raises change events for the bindings. Constructing it subscribes to DeviceManager's
 * change notifications, and a change of the device-selected flag there is copied into
 * IsDeviceItemSelected. Setting ShouldSplitFiles stores the choice, then builds a summary line
 * from FilesController's file collection and shows or collapses it. The summary is built only when
 * ShouldSplitFiles changes value, so it reflects the file list as it was at that moment.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Sytemex.Converter.UI.Model;
using Sytemex.Converter.UI.Utils;

namespace Sytemex.Converter.UI.ViewModel
{
    /// <summary>
    /// Tracks device selection and file splitting for the parameters screen.
    /// </summary>
    public class SetConvertParametersFormVM : ViewModelBase
    {
        #region fields

        private bool _isDeviceItemSelected;
        private bool _shouldSplitFiles;
        private Visibility _splitTextVisibility = Visibility.Collapsed;
        private string _splitText;

        #endregion

        #region ctor

        public SetConvertParametersFormVM()
        {
            // Subscribes to a singleton with no unsubscribe, so the singleton keeps this object
            // alive.
            DeviceManager.Instance.PropertyChanged += new PropertyChangedEventHandler(Instance_PropertyChanged);
        }

        #endregion

        #region absolute

        private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored; the new value is read from the singleton, since
            // the event arguments carry only the name.
            if (e.PropertyName == "IsSelectedDeviceItem")
                IsDeviceItemSelected = DeviceManager.Instance.IsSelectedDeviceItem;
        }

        #endregion

        #region public properties

        public bool IsDeviceItemSelected
        {
            get
            {
                return _isDeviceItemSelected;
            }
            set
            {
                // Unchanged values raise no event.
                if (_isDeviceItemSelected == value)
                    return;

                _isDeviceItemSelected = value;
                OnPropertyChanged("IsDeviceItemSelected");
            }
        }

        public bool ShouldSplitFiles
        {
            get
            {
                return _shouldSplitFiles;
            }
            set
            {
                // The check compares the requested value, so asking for true while the field is
                // false and the site is selected still passes here, ends up storing false again
                // and raises an event.
                if (_shouldSplitFiles == value)
                    return;

                // Splitting is refused when the selected device is the video-sharing site, since
                // that path already cuts files into parts.
                if (value && DeviceManager.Instance.IsSelectedDeviceYoutube)
                    _shouldSplitFiles = false;
                else
                    _shouldSplitFiles = value;

                // Raised even when the request was refused, so bindings re-read the stored false.
                OnPropertyChanged("ShouldSplitFiles");
                SetSplitTextData();
            }
        }

        private void SetSplitTextData()
        {
            if (_shouldSplitFiles)
            {
                SplitTextVisibility = Visibility.Visible;
                // Only non-empty files are counted and timed.
                var fileCount = FilesController.Instance.FileForConvertCollection.Count(x => x.IsNotEmpty);

                // With no non-empty files, the count and this sum both stay 0 and the text still
                // shows.
                long totalDuration = 0;
                foreach (var fileForConvert in FilesController.Instance.FileForConvertCollection.Where(
                            x => x.IsNotEmpty))
                    totalDuration += fileForConvert.Duration;

                var durationText = Helpers.DurationToStr(totalDuration);
                // The text shows the file count and the total duration of those files.
                SplitText = fileCount + " " + Properties.Resources.FormConvertParametersSplitFiles + " " + "(" + durationText + ")";
            }
            else
                SplitTextVisibility = Visibility.Collapsed;

        }

        public Visibility SplitTextVisibility 
        { 
            get
            {
                return _splitTextVisibility;
            }
            set
            {
                // No equality check in this setter or SplitText's, so every assignment raises an
                // event, even for the same value.
                _splitTextVisibility = value;
                OnPropertyChanged("SplitTextVisibility");
            }
        }

        public string SplitText
        {
            get
            {
                return _splitText;
            }
            set
            {
                _splitText = value;
                OnPropertyChanged("SplitText");
            }
        }

        public String ButtonSplitFilesText
        {
            get
            {
                // Read from the resources on each get; no change event is ever raised for it.
                return Properties.Resources.ButtonSplitFilesNormal;
            }
        }

        #endregion
    }
}
