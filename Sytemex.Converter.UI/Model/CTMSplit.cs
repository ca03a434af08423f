/*
 * Converts in two passes with a join step between them. In the first pass each queued file becomes
 * an MPEG piece, file_N.mpg, in a JoinFiles folder, with all pieces sharing one frame size. When
 * all pieces are done, OnAllCompleted appends them in number order into split.mpg, deletes the
 * pieces, puts split.mpg in the file list and returns false. In the second pass a per-item task
 * manager converts split.mpg, and the last OnAllCompleted returns true. Progress runs from 0 to 50
 * in the first pass and from 50 to 100 in the second.
 */
using System;
using System.Windows;
using System.IO;
using System.Linq;
using System.Globalization;
using Sytemex.Converter.UI.Utils;

namespace Sytemex.Converter.UI.Model
{
    internal class CTMSplit : CTMDefault
    {
        /// <summary>
        /// Progress mark between the passes, so each pass fills half the bar.
        /// </summary>
        private const int HALF_JOB_DONE = 50;

        /// <summary>
        /// Made anew for each file, used only in the second pass, and null after Reset.
        /// </summary>
        protected ConversionTaskManager _itemTaskManager;
        protected bool _isConvertingFirstPass = true;
        /// <summary>
        /// Pieces finished in this pass, and the number in the next piece's name, so the first
        /// piece is file_0.mpg.
        /// </summary>
        protected int _filesConverted;
        /// <summary>
        /// First file's percent when the last piece ended, which the next piece adds to.
        /// </summary>
        protected double _savedPercent;

        internal override void SetFileForConvert(FileForConvert file)
        {
            _file = file;

            // The join folder is emptied only at the start of a job, so pieces already written
            // survive later files.
            if (_isConvertingFirstPass && _filesConverted == 0)
                ClearDirForJoin();

            // Each item has his own Task Manager to prevent
            // racing out of all items on the same time
            _itemTaskManager = ConversionTaskManager.GetTaskManager(true);

            _itemTaskManager.SetFileForConvert(file);
            if (!ReferenceEquals(_oldFile, file))
                _oldFile = file;

        }

        internal override bool IsConversionComplete
        {
            get
            {
                // During the first pass this always reports complete.
                return _isConvertingFirstPass ||
                    _itemTaskManager.IsConversionComplete;
            }
        }

        internal override void OnCompleted()
        {
            _filesConverted++;

            if (_isConvertingFirstPass == true)
            {
                _savedPercent = FilesController.Instance.FileForConvertCollection[0].PercentConverted;
                return;
            }

            _itemTaskManager.OnCompleted();
        }

        internal override void OnCompletedError(string error)
        {
            if (_isConvertingFirstPass == true)
            {
                // A failed piece ends the whole job: the file is marked, RestoreFiles is called
                // and conversion stops.
                _file.SetError(error);
                VideoRenderer.Instance.RestoreFiles();
                FilesController.Instance.ConvertStop();
                return;
            }

            // In the second pass, Reset then empties the join folder and returns to first-pass
            // state.
            _itemTaskManager.OnCompletedError(error);
            ResetState();
        }

		internal override void SetOutputOptions(CAVEditLib.ICAVConverter converter, OutputVideoOptions options)
		{
		    OutputFileParameters outputFileParameteres = CreateConversionParameters(_file, converter.AVPrope.FirstVideoStreamInfo);
            // The first piece's recommended size is stored on VideoRenderer and forced on every
            // later piece, so all pieces scale to one frame size.
            if (VideoRenderer.RecomendedFrameSize == null)
		        VideoRenderer.RecomendedFrameSize = outputFileParameteres.FrameSizeRecommended;
            else outputFileParameteres.FrameSizeRecommended = VideoRenderer.RecomendedFrameSize;
		    outputFileParameteres.FrameSize = ScalingModule.Scale(outputFileParameteres.FrameSizeRecommended.Width, outputFileParameteres.FrameSizeRecommended.Height,
		        outputFileParameteres.FrameSize.Width, outputFileParameteres.FrameSize.Height);
		    // The second pass takes its options from the item manager, and the parameters above
		    // only set the shared size.
		    if (_isConvertingFirstPass == false)
				_itemTaskManager.SetOutputOptions(converter, options);
			else
			{
				// Piece settings: a custom .dvd type without the mp4 extension, saved in the join
				// folder as file_N.mpg, with MP3 audio, an empty video encoder and automatic
				// bitrates.
				outputFileParameteres.IsCustom = true;
				outputFileParameteres.IsUseMp4Extension = false;
				outputFileParameteres.OutputFolder = GetDirForJoin();
				outputFileParameteres.SimpleFileName = GetSimpleFileName(_filesConverted);
				outputFileParameteres.OutputFileType = ".dvd";
				outputFileParameteres.AudioEncoder = "MP3";
				outputFileParameteres.VideoEncoder = "";
				outputFileParameteres.AudioBitrate = OutputFileParameters.AUDIO_BITRATE_AUTO;
				outputFileParameteres.VideoBitrate = OutputFileParameters.VIDEO_BITRATE_AUTO;
				
				options.SetOutputOptions(outputFileParameteres);
			}
			// Runs in both passes, but only fills a sample rate left unset.
			AdjustSampleRate(converter.OutputOptions, converter.AVPrope.FirstAudioStreamInfo);
		}

        internal override bool OnAllCompleted()
        {
            if (_isConvertingFirstPass == true)
            {
                _isConvertingFirstPass = false;
                _filesConverted = 0;

				// Null means the join folder held no pieces.
				FileInfo splitFile = CopyAllFilesIntoOne();
				if (splitFile != null)
				{
					// The pieces are merged first, then deleted, and only then is split.mpg put in
					// the list.
					MergeVideoFiles(splitFile);
					ClearAllFileButSplitFile(splitFile);
					CreateSplitFile(splitFile);

					VideoRenderer.Instance.ClearTask();
					// False here, where the end of the second pass returns true, because the
					// merged file is still to be converted.
					return false;
				}
				else
				{
					FilesController.Instance.FileForConvertCollection[0].SetError("Couldn't convert to selected format");
					FilesController.Instance.FileForConvertCollection[0].SplitVisibility = Visibility.Hidden;
					return true;
				}
            }

            _file.SplitVisibility = Visibility.Hidden;
            
            // Replace original file name on fileinfo 
            // of converted file ( with _new extension)
            _file.FileInfo = _file.FileInfoResultConvert;
            // Reset also empties the join folder, so the next call finds it empty.
            ResetState();
            ClearDirForJoin();
            return true;
        }

        internal override void ResetState()
        {
            Reset();
        }

        private void Reset()
        {
             // Reset task manager
            _file = null;
            _savedPercent = 0.0;
            _isConvertingFirstPass = true;
            _filesConverted = 0;
            _itemTaskManager = null;
            ClearDirForJoin();
        }

        protected override void SetConvertedPercent(CAVEditLib.ICProgressInfo progressInfo)
        {
            FileForConvert fileForConvert = (_isConvertingFirstPass) ?
                FilesController.Instance.FileForConvertCollection[0] : _file;

            // Example: 30 of 120 seconds is 25, which shows 32.5 in the first pass with 20 saved,
            // or 62.5 in the second.
            double newPercent = ((double)progressInfo.CurrentDuration / fileForConvert.Duration) * 100.0;

            if (_isConvertingFirstPass)
                fileForConvert.PercentConverted = _savedPercent + (newPercent / 2.0);
            else fileForConvert.PercentConverted = HALF_JOB_DONE + (newPercent / 2.0);
        }

		private static void AdjustSampleRate(CAVEditLib.COutputOptions options, CAVEditLib.CAudioStreamInfo audioInfo)
		{
			// 0 and -1 mean unset; only then is the source's first audio stream rate used, passed
			// through GetCorrectSampleRate.
			if (options.AudioSampleRate == 0 || options.AudioSampleRate == -1)
			{
				int iSampleRate = audioInfo.SampleRate;
				if (iSampleRate != Utils.Helpers.GetCorrectSampleRate(iSampleRate))
					iSampleRate = Utils.Helpers.GetCorrectSampleRate(iSampleRate);
				options.AudioSampleRate = iSampleRate;
			}
		}    

        internal static void ClearDirForJoin()
        {
			DirectoryInfo joinDir = new DirectoryInfo(GetDirForJoin());
			// Only files are deleted, not subfolders; a failed delete is logged and the rest still
			// go.
			foreach (FileInfo file in joinDir.GetFiles())
			{
				try
				{
					File.Delete(file.FullName);
				}
				catch (Exception ex)
				{
					Logger.Instance.WriteError(
						"ClearAllFileButSplitFile()",
						"couldn't delete file '" + file.FullName + "'",
						ex);
				}
			}
        }

        protected static string GetDirForJoin()
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JoinFiles"));
                if (!dir.Exists)
                    dir.Create();
                return dir.FullName;
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteError("VideoRender.GetDirForJoin()", "Error: ", ex);
                // On any error, the current directory is used after logging.
                return Environment.CurrentDirectory;
            }
        }

        protected static string GetSimpleFileName(int fileNumber)
        {
            return string.Format(CultureInfo.InvariantCulture, "file_{0}.mpg", fileNumber);
        }

		private static FileForConvert CreateSplitFile(FileInfo file)
		{
		    // The first-pass entry is read before the list is cleared, because its formats, name
		    // and duration are copied to the new entry.
		    FilesController.Instance.Joined();
		    FileForConvert firstPassFile = FilesController.Instance.FileForConvertCollection[0];
			FilesController.Instance.ClearCollection();
			FilesController.AddFiles(true, file.FullName);
			FileForConvert newFile = FilesController.Instance.FileForConvertCollection[0];
            newFile.FormatAudio = firstPassFile.FormatAudio;
            newFile.FormatVideo = firstPassFile.FormatVideo;
            newFile.NameVideo = firstPassFile.NameVideo;
            newFile.Duration = firstPassFile.Duration;
			newFile.SplitVisibility = Visibility.Visible;
			newFile.PercentConverted = HALF_JOB_DONE;
			return newFile;
		}

		/// <summary>
		/// Only prepares the target: it returns null for an empty folder, else deletes any old
		/// split.mpg and returns its FileInfo.
		/// </summary>
		protected virtual FileInfo CopyAllFilesIntoOne()
		{
			string path = GetDirForJoin();
			Logger.Instance.WriteInfo("CopyAllFilesIntoOne", "Split folder: {0}", path);
			DirectoryInfo dir = new DirectoryInfo(path);

			FileInfo[] files = dir.GetFiles();
			string scanFilesPath = "";
			foreach (FileInfo fileInfo in files)
				scanFilesPath += fileInfo.FullName + Environment.NewLine;
			Logger.Instance.WriteInfo("CopyAllFilesIntoOne", "Files in split folder: {0}", Environment.NewLine + scanFilesPath);
			if (files == null || files.Length == 0)
				return null;

			FileInfo splitFileInfo = new FileInfo(path + @"\split.mpg");
			if (splitFileInfo.Exists)
				File.Delete(splitFileInfo.FullName);

			Logger.Instance.WriteInfo("CopyAllFilesIntoOne", "Split file {0}, Exists ? {1}", splitFileInfo.FullName, splitFileInfo.Exists);

			return splitFileInfo;
		}

		private static void MergeVideoFiles(FileInfo splitFile)
		{
			if (splitFile == null)
			{
				Logger.Instance.WriteError("MergeVideoFiles", "Split file info is null.");
				return;
			}

			DirectoryInfo dir = splitFile.Directory;
			// Pieces are named file_N.mpg, so ordering by name length, then by name, puts them in
			// number order: file_2 before file_10.
			FileInfo[] parts = dir.GetFiles().OrderBy(x => x.Name.Length).ThenBy(x => x.Name, StringComparer.Ordinal).ToArray();
			// FileMode.Create truncates the target. Every other file in the folder is appended in
			// that order.
			using (FileStream output = new FileStream(splitFile.FullName, FileMode.Create, FileAccess.Write))
			{
				foreach (FileInfo file in parts)
				{
					// Keeps the target from being copied into itself if it appears in the listing.
					if (file.FullName != splitFile.FullName)
						using (FileStream input = file.OpenRead())
							input.CopyTo(output);
				}
			}
		}

		private static void ClearAllFileButSplitFile(FileInfo splitFile)
		{
			if (splitFile == null)
				return;

			// Leaves only split.mpg; a file that can't be deleted is logged and skipped.
			DirectoryInfo dir = splitFile.Directory;
			foreach (FileInfo file in dir.GetFiles())
				if (file.FullName != splitFile.FullName)
					try
					{
						file.Delete();
					}
					catch (Exception ex)
					{
						Logger.Instance.WriteError(
							"ClearAllFileButSplitFile()",
							"Couldn't delete file '" + file.FullName + "'",
							ex);
					}
		}
    }
}
