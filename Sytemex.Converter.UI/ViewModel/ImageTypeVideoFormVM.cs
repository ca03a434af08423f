/*
 * View model for the hover popup, holding five snapshot images of one file and a command to play
 * that file. The constructor copies up to five of the file's TapeImages into a fixed array and
 * fills the rest with a shared default image, which is loaded once from a relative resource. With
 * a null file all five slots stay as blank BitmapImages.
 */
#region using

using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Sytemex.Converter.UI.Model;
using Sytemex.Converter.UI.Utils;
using System.Windows.Media.Imaging;
using System.Windows.Forms;

#endregion

namespace Sytemex.Converter.UI.ViewModel
{
  [SuppressMessage("Microsoft.Maintainability", "CA1506")]
  public class ImageTypeVideoFormVM : ViewModelBase
  {
    private FileForConvert _file;
    #region Private Methods

    /// <summary>
    /// Shared by every instance and created on first use.
    /// </summary>
    private static BitmapImage _defaultImage = null;

    private static BitmapImage GetDefaulImage()
    {
      try
      {
        if (_defaultImage == null)
        {
          _defaultImage = new BitmapImage();
          _defaultImage.BeginInit();
          // Crops a 59 by 55 region from the top-left corner of the resource.
          _defaultImage.SourceRect = new Int32Rect(0,0,59,55);
          _defaultImage.UriSource = new Uri(@"../Resources/Images/fileImage4.png", UriKind.Relative);
          _defaultImage.EndInit();
          Logger.Instance.WriteError("GetDefaulImage", "Default snapshot formed");
        }
        return _defaultImage;
      }
      catch (Exception er)
      {
        Logger.Instance.WriteError("ImageTypeVideoFormVM.GetDefaulImage()",
                                                "Error getting default snapshot", er);
        // On failure the caller stores null in that slot.
        return null;
      }
    }

    /// <summary>
    /// Fixed five slots, blank until InitTapeImages fills them.
    /// </summary>
    BitmapImage[] _images = new BitmapImage[5]
                            {
                              new BitmapImage(),new BitmapImage(),new BitmapImage(),
                              new BitmapImage(),new BitmapImage()
                            };
    #endregion
    #region Public properties

    public ReadOnlyCollection<BitmapImage> Image
    {
      // A new read-only wrapper over the same array on each get.
      get { return new ReadOnlyCollection<BitmapImage>(_images); }
    }

    public ICommand PlayVideoCommand
    {
      get { return Commands.GetOrCreateCommand(() => PlayVideoCommand,
          PlayVideo); }
    }

    #endregion

    public ImageTypeVideoFormVM(FileForConvert file)
    {
      try
      {
        _file = file;

        // Snapshot count equal to 5
        if (_file != null) InitTapeImages(file);
      }
      catch (Exception er)
      {
        Logger.Instance.WriteError("ImageTypeVideoFormVM.ctor", "Error initializing tape images", er);
      }
    }

    private void InitTapeImages(FileForConvert file)
    {   
      for (int i = 0; i < 5; i++)
      {
        // A file with three tape images fills slots 0 to 2 from the file and slots 3 and 4 with
        // the default image.
        if (file.TapeImages.Count < i + 1)
          _images[i] = GetDefaulImage();
        else
        {
          _images[i] = file.TapeImages[i];
          Logger.Instance.WriteInfo("InitTapeImages: Image {0} Size: {1} x {2}", i, _images[i].Width, _images[i].Height);
        }
      }      
    }

    internal void PlayVideo()
    {    
      _file.PlayVideo();
    }

    public override string ToString()
    {
      if (_file == null)
        return "No file.";

      return _file.ToString();
    }
  }
}
