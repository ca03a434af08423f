/*
 * Shows the list of files queued for conversion and handles what the user does on it: reordering
 * rows by drag, dropping files in from outside, a subtitle popup per row, and a popup of snapshot
 * images on hover. An internal drag removes the item from FilesController when it starts and
 * inserts it again where it is dropped, and _isDraggingStarted keeps the hover popup closed in
 * between. Files dropped from outside are filtered through Helpers: rejected names go to an alert,
 * and accepted names wait in _droppedFiles until that alert closes. The hover popup is the single
 * TapePopup, reused with a new ImageTypeVideoFormVM for each file.
 */
#region using

using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Sytemex.Converter.UI.Controls;
using Sytemex.Converter.UI.Model;
using Sytemex.Converter.UI.Utils;
using Sytemex.Converter.UI.ViewModel;
using Button = System.Windows.Controls.Button;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using System.Runtime.CompilerServices;
using System.Linq;

#endregion

namespace Sytemex.Converter.UI
{
  /// <summary>
  ///   Display list of files for convert
  /// </summary>
  [SuppressMessage("Microsoft.Maintainability", "CA1506")]
  public partial class FileListForm : UserControl
  {
    private FileListFormVM _viewModel;
    private FilePreviewAdorner _adorner;
    /// <summary>
    /// Row taken out of the list for the current internal drag; null when no drag is in progress.
    /// </summary>
    private FileForConvert _draggedItem;
    private Popup _popupForm;
    private Boolean _isDraggingStarted;
    /// <summary>
    /// Set while the hover popup is being opened so that a second mouse enter cannot start another
    /// open at the same time.
    /// </summary>
    private Boolean _popupIsLoading;
    /// <summary>
    /// Accepted files from the last external drop, held until the alert closes and then replaced by
    /// an empty array.
    /// </summary>
    private String[] _droppedFiles;

    /// <summary>
    /// Remembered by the subtitle popup so the parameterless overload can reopen it and the closed
    /// handler can reset the button.
    /// </summary>
    FileForConvert _lastFileForConvert;
    ToggleButton _lastBtn;

    public FileListForm()
    {
      InitializeComponent();
      _viewModel = FileListFormVM.Instance;
      _popupForm = TapePopup;
      // Gives the popup a context before any hover; with a null file the five images stay as blank
      // BitmapImages.
      _popupForm.DataContext = new ImageTypeVideoFormVM(null);
      DataContext = _viewModel;
      lstFiles.StartedDragging += ListFiles_StartedDragging;
      lstFiles.FinishedDragging += ListFiles_FinishedDragging;
      // Files accepted from a drop are added only after the user dismisses the file alert, in
      // Instance_OnAlertClosed.
      AppVM.Instance.OnAlertClosed += Instance_OnAlertClosed;
      lstFiles.PreviewMouseWheel += lstFiles_PreviewMouseWheel;
    }

    #region EventHandlers

    private void lstFiles_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      // While all files are shown, the wheel event is marked handled so the list does not scroll
      // itself.
      if (Model.FilesController.Instance.IsShowAllFiles)
        e.Handled = true;
    }

    private void ListFiles_FinishedDragging(Object sender, FinishedDraggingEventArgs e)
    {
      FileForConvert afterFile = e.AfterItem as FileForConvert;
      // afterFile is the row under the drop line, or null for a drop below the last row;
      // InsertFile decides where that lands.
      FilesController.Instance.InsertFile(_draggedItem, afterFile);
      _draggedItem = null;
      _isDraggingStarted = false;
    }

    private void ListFiles_StartedDragging(Object sender, StartedDraggingEventArgs e)
    {
      // Items that are not FileForConvert are ignored, and the dragging flag stays unset.
      if (e.DraggingItem as FileForConvert == null) return;
      _isDraggingStarted = true;
      _draggedItem = e.DraggingItem as FileForConvert;
      // The item is absent from the controller until FinishedDragging inserts it again.
      FilesController.Instance.RemoveFile(_draggedItem);
    }


    /// <summary>
    ///   When rendering size of filelist is changed - use information about
    ///   how many files are visible at once.
    /// </summary>
    /// <param name="sizeInfo"></param>
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
      base.OnRenderSizeChanged(sizeInfo);

      // Height is truncated to int, so 312.7 is stored as 312, in a static on FilesController.
      if (sizeInfo != null) FilesController.HightFileListWorkArea = (int)sizeInfo.NewSize.Height;
    }

    void ShowSubtitlePopup(ToggleButton btn, FileForConvert fileForConvert)
    {
      _lastBtn = btn;
      _lastFileForConvert = fileForConvert;
      Popup popupForm = new Popup();
      popupForm.Child = new SubtitleForm(fileForConvert, this);
      popupForm.StaysOpen = false;
      popupForm.AllowsTransparency = true;
      popupForm.PlacementTarget = btn;
      popupForm.Placement = PlacementMode.Bottom;
      popupForm.VerticalOffset = 4;
      // Fixed shift of -336 units to the left of the button's bottom edge.
      popupForm.HorizontalOffset = -194 - 142;
      // On close, the toggle's checked state is set from IsContentSubtitle, so the button shows
      // whether the file has subtitles no matter how it was clicked.
      popupForm.Closed += PopupForm_Closed;
      popupForm.IsOpen = true;
    }

    void PopupForm_Closed(object sender, EventArgs e)
    {
      _lastBtn.IsChecked = _lastFileForConvert.IsContentSubtitle;
    }

    private void VideoFileImage_MouseEnter(Object sender, MouseEventArgs e)
    {
      // No hover popup while the main form is hidden, during an internal drag, or in audio mode.
      if (!AppVM.Instance.MainFormIsVisible) return;
      if (IsDragging()) return;
      if (Model.Config.IsAudio) return;

      Image image = sender as Image;
      if (image == null) return;
      if (image.DataContext == null || !(image.DataContext is FileForConvert)) return;
      FileForConvert file = image.DataContext as FileForConvert;

      Logger.Instance.WriteInfo(String.Format(CultureInfo.InvariantCulture, "Mouse enter. {0}", file.FileInfo.FullName));

      ShowImageVideoFilePopup(image, file);
    }

    private void ShowImageVideoFilePopup(Image videoFrameImage, FileForConvert fileForConvert)
    {
      try
      {
        // Guards against re-entry while the previous open is still in progress; the flag is
        // cleared after IsOpen is set, or when the open fails.
        if (_popupIsLoading) return;
        // Already open and visible, so there is nothing to redo.
        if (_popupForm.IsOpen && _popupForm.Visibility == Visibility.Visible) return;
        
          // Closing first makes the new placement and DataContext apply when IsOpen is set again.
          _popupForm.IsOpen = false;
          _popupIsLoading = true;

          Logger.Instance.WriteInfo("ShowImageVideoFilePopup()", "Tape popup is being opened");
          // Get point on main form where image is located.
          Border fileItemWrapper = videoFrameImage.Parent as Border;
          Point imagePoint = videoFrameImage.PointToScreen(new Point(0, 0));
          Point borderPoint = new Point(0, 0);
          if (fileItemWrapper != null)
          {
            borderPoint = fileItemWrapper.PointToScreen(new Point(0, 0));
          }
          Logger.Instance.WriteInfo("ShowImageVideoFilePopup()", "Image location: " + imagePoint.ToString());
          if (fileItemWrapper != null) Logger.Instance.WriteInfo("ShowImageVideoFilePopup()", "Border location: " + borderPoint.ToString());
          Logger.Instance.WriteInfo("ShowImageVideoFilePopup()", "Form left: " + AppVM.Instance.CalcLeftForWindow().ToString(CultureInfo.InvariantCulture));
          
          // If the row has no generated container, this is null, PointToScreen throws, and the
          // catch logs the error and clears the loading flag.
          var itemContainer = lstFiles.ItemContainerGenerator.ContainerFromItem(fileForConvert) as UIElement;
          Point itemLocation = itemContainer.PointToScreen(new Point(0,0));

          Logger.Instance.WriteInfo("ShowImageVideoFilePopup()", "Element location: {0} x {1}", itemLocation.X,itemLocation.Y);

          // Calc popup location. We should to prevent placing popup outside of main window. If
          // popup has been placed by mouse - it could be showed outside of window.
          _popupForm.Placement = PlacementMode.Relative;
          _popupForm.PlacementTarget = itemContainer;
          _popupForm.VerticalOffset = -25;
         _popupForm.FlowDirection = AppVM.FlowDirection;
         // Only left-to-right layout recomputes HorizontalOffset; right-to-left keeps the offset
         // from the previous open.
         if (_popupForm.FlowDirection == FlowDirection.LeftToRight)
            _popupForm.HorizontalOffset = CalculatePopupHorizontalOffset(AppVM.Instance.CalcLeftForWindow(), itemLocation.X);

          _popupForm.DataContext = new ImageTypeVideoFormVM(fileForConvert);
          // Added on every open and removed in TapePopupForm_Closed or ClosePopup, so at most one
          // subscription is active at a time.
          TypePopupMainBorder.MouseLeave += TapeImagesVideoForm_MouseLeave;

          _popupForm.IsOpen = true;

          Logger.Instance.WriteInfo("ShowImageVideoFilePopup()", "Tape popup is shown");
          _popupIsLoading = false;
      }
      catch (Exception er)
      {
        Logger.Instance.WriteError("ShowImageVideoFilePopup()", "Error while constructing & showing popUp", er);
        _popupIsLoading = false;
      }
    }
    /// <summary>
    /// Offset from the row's screen X to the window's left edge; with window left 100 and row at
    /// 340 it returns -240, so the relatively placed popup starts at 100.
    /// </summary>
    private static double CalculatePopupHorizontalOffset(double windowLocationX, double listBoxItemLocationX)
    {      
      return windowLocationX - listBoxItemLocationX;
    }

    private Boolean IsDragging()
    {
      return _isDraggingStarted;
    }


    private void TapePopupForm_Closed(object sender, EventArgs e)
    {
      // Removes the mouse-leave handler added in ShowImageVideoFilePopup, pairing each open with
      // one removal.
      TypePopupMainBorder.MouseLeave -= TapeImagesVideoForm_MouseLeave;
    }

    private void TapePopupForm_Opened(object sender, EventArgs e)
    {
      Popup p = sender as Popup;
      if (p == null) return;

      try
      {
        Logger.Instance.WriteInfo("ShowImageVideoFilePopup.Opened()");
        Logger.Instance.WriteInfo("ShowImageVideoFilePopup.Opened() " + p.HorizontalOffset + "x" + p.VerticalOffset);

        Point loc = TypePopupMainBorder.PointToScreen(new Point(0, 0));
        Logger.Instance.WriteInfo("ShowImageVideoFilePopup.Opened() " + loc);
        // If the main form was hidden between the hover and the open, the popup closes straight
        // away.
        if (AppVM.Instance.MainFormIsVisible == false)
        {
          Logger.Instance.WriteInfo("ShowImageVideoFilePopup.Opened() MainForm invisible");
          ClosePopup(p);
        }
      }
      catch (Exception er)
      {
        Logger.Instance.WriteError("_popupForm_Opened()", "Error ", er);
      }
    }

    private void ClosePopup(Popup popup)
    {
      if (popup == null) return;

      TypePopupMainBorder.MouseLeave -= TapeImagesVideoForm_MouseLeave;
      // Only a popup whose Visibility is Visible is closed.
      if (popup != null && popup.Visibility == Visibility.Visible) popup.IsOpen = false;
    }

    private void TapeImagesVideoForm_MouseLeave(object sender, MouseEventArgs e)
    {
      _popupForm.IsOpen = false;
    }

    /// <summary>
    /// Reopens the popup for the button and file stored by the last two-argument call.
    /// </summary>
    internal void ShowSubtitlePopup()
    {
      ShowSubtitlePopup(_lastBtn, _lastFileForConvert);
    }

    private void SubtitleButton_Click(object sender, RoutedEventArgs e)
    {
      ToggleButton btn = sender as ToggleButton;
      FileForConvert fileForConvert = btn == null ? null : btn.DataContext as FileForConvert;
      if (fileForConvert != null) ShowSubtitlePopup(btn, fileForConvert);
    }

    #endregion

    #region Drop handling

    private void ListFiles_Drop(Object sender, DragEventArgs e)
    {
      String[] droppedFiles = Helpers.GetMultipleFilenameByDragEvent(e);
      _droppedFiles = Helpers.BuildFileListFromDrop(droppedFiles);
      // Dropped names missing from the filtered list go to the alert; if three names are dropped
      // and two come back, the third is shown.
      String[] filesBecameDisabled = droppedFiles.Except(_droppedFiles).ToArray();
      AppVM.Instance.ShowFileAlertForm(filesBecameDisabled);
      // The adorner exists only if DragEnter ran before this drop.
      if (_adorner != null) lstFiles.Dropped();
      // Marks the external drag as finished, just as DragLeave does.
      FilesController.IsDragFilesEnabled = false;
    }

    private void ListFiles_DragEnter(Object sender, DragEventArgs e)
    {
      String filename = Helpers.GetSignleFilenameByDragEvent(e);
      // Previews the first dragged filename over the list and makes the list behave as if an item
      // were being dragged.
      _adorner = new FilePreviewAdorner(lstFiles, filename);
      lstFiles.ForceDragging = true;
      lstFiles.ForceDrag = _adorner;
      lstFiles.AdornerLayer.Add(_adorner);
      FilesController.IsDragFilesEnabled = true;
    }

    private void ListFiles_DragLeave(Object sender, DragEventArgs e)
    {
      lstFiles.Dropped();
      lstFiles.ForceDragging = false;
      lstFiles.ForceDrag = null;
      FilesController.IsDragFilesEnabled = false;
    }

    private void Instance_OnAlertClosed(Object sender, EventArgs e)
    {
      // Emptying the array afterwards keeps a later alert close from adding the same files again.
      if (_droppedFiles != null && _droppedFiles.Length > 0)
        FilesController.AddFiles(false, _droppedFiles);
      _droppedFiles = new String[0];
    }

    #endregion

    #region snapshot-related Handlers

    private void VideoFileImage_MouseMove(object sender, MouseEventArgs e)
    {
      if (_popupForm == null) return;

      if (_popupForm.IsOpen)
        if (_popupForm.Visibility != Visibility.Visible && !_popupIsLoading)
        {
          _popupForm.IsOpen = false;
          _popupForm.IsOpen = true;
        }

      Logger.Instance.WriteInfo("Mouse move.");
    }

    private void Border_MouseWheel(object sender, MouseWheelEventArgs e)
    {
      // Unless all files are shown, any wheel turn is passed to scrollVeiwerDevices through
      // MouseWheelDown, whatever its direction.
      if (!FilesController.Instance.IsShowAllFiles) scrollVeiwerDevices.MouseWheelDown();
    }

    private void TextBox_PreviewKeyUp(object sender, KeyEventArgs e)
    {
      // Enter moves focus to the list so the text box loses focus, and the key is marked handled.
      if (e.Key == Key.Return)
      {
        lstFiles.Focus();
        e.Handled = true;
      }
    }

    #endregion
  }
}
