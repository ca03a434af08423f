/*
 * View model for the file list panel, made once on first use and shared. Its file list is
 * FilesController's collection, passed straight through. Two commands clear the list or add files
 * through a dialog. It subscribes to that collection once, in the constructor, and on every add,
 * remove or reset it raises VisibleScrollBar. Both scroll properties follow FilesController's
 * IsShowAllFiles flag, and only VisibleScrollBar is raised on collection changes.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace Sytemex.Converter.UI.ViewModel
{
    /// <summary>
    /// Video files list panel ("Add file(s) here") VM
    /// </summary>
    public class FileListFormVM : ViewModelBase
    {
        protected FileListFormVM()
            : base()
        {
            // The handler is attached to the controller's collection object, so any change made to
            // it through FilesController reaches this view model.
            Files.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(FileForConvertCollection_CollectionChanged);
        }

        private static FileListFormVM _instance;
        public static FileListFormVM Instance
        {
            get
            {
                // Created on the first read of Instance, with no locking.
                if (_instance == null)
                    _instance = new FileListFormVM();
                return _instance;
            }
        }

        public Visibility VisibleScrollBar
        {
            // Hidden while IsShowAllFiles is set, visible otherwise.
            get { return Model.FilesController.Instance.IsShowAllFiles ? Visibility.Hidden : Visibility.Visible; }
        }

        public bool IsCanScrollFileList
        {
            get { return !Model.FilesController.Instance.IsShowAllFiles; }
        }

        public System.Collections.ObjectModel.ObservableCollection<Model.FileForConvert> Files
        {
            get
            {
                return Model.FilesController.Instance.FileForConvertCollection;
            }
        }

        public ICommand ClearListCommand
        {
            get
            {
                // Commands.GetOrCreateCommand receives the property and the action it runs.
                return Commands.GetOrCreateCommand(() => ClearListCommand, () =>
                {
                    ClearList();
                });
            }
        }

        public ICommand AddFileCommand
        {
            get
            {
                return Commands.GetOrCreateCommand(() => AddFileCommand, () =>
                {
                    AddFile();
                });
            }
        }

        private void ClearList()
        {
            // The renderer's join flag is cleared along with the files, and then the start form
            // replaces the list.
            Model.VideoRenderer.Instance.IsNeedJoinFiles = false;
            Model.FilesController.Instance.ClearCollection();
            AppVM.Instance.ShowStartForm();
        }

        private void AddFile()
        {
            Model.FilesController.AddFilesByDialog(false);
        }


        private void FileForConvertCollection_CollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Raised for every kind of change, since the visibility is read fresh from the
            // controller.
            OnPropertyChanged("VisibleScrollBar");
        }
    }
}
