/*
 * Event data for the end of an add-files operation: the files collected, and whether the operation
 * was interrupted before finishing.
 */
using System;
using System.Collections.ObjectModel;

namespace Sytemex.Converter.UI.Model
{
   public class FinishedAddingFilesEventArgs : AddingFilesEventArgs
    {
        private FileForConvert[] _files;
        
        public ReadOnlyCollection<FileForConvert> Files
        {
            get
            {
                // Wraps the stored array without copying it, so each call returns a fresh
                // read-only view over the same elements.
                return new ReadOnlyCollection<FileForConvert>(_files);
            }
        }

        bool _isInterrupted;

        public bool IsInterrupted
        {
            get
            {
                return _isInterrupted;
            }
        }

        public FinishedAddingFilesEventArgs(FileForConvert[] files, bool isInterrupted)
        {
            _files = files;
            _isInterrupted = isInterrupted;
        }
    }
}
