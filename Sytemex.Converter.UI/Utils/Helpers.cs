/*
 * Static utilities for the converter UI: converting durations held as microsecond counts,
 * collecting dropped file paths and filtering them by the audio or video extension lists, reading
 * shell file details and icons, snapping sample rates to a fixed table, and creating folder
 * chains. The extension lists are built lazily from the same pattern strings used for file dialog
 * filters.
 */
using System;
using System.CodeDom;
using System.IO;
using System.Globalization;
using System.Windows;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using Shell32;
using System.Linq;
using Sytemex.Converter.UI.Model;
using System.IO.IsolatedStorage;
using CAVEditLib;


namespace Sytemex.Converter.UI.Utils
{
	public static class Helpers
	{
		#region Private static vars

		static List<string> _lstVideoExt = null;
		static List<string> _lstAudioExt = null;

		/// <summary>
		/// Durations count this many units per second, that is microseconds.
		/// </summary>
		private const int AV_TIME_BASE = 1000000;

		#endregion


		#region Utilities for working with duration

		public static string DurationToStr(long duration)
		{
			// Whole seconds only: 3,725,000,000 gives 3725 s and "01:02:05". Hours do not wrap, so
			// 100 hours or more shows three digits.
			return string.Format(CultureInfo.InvariantCulture, "{0:D2}:{1:D2}:{2:D2}",
			duration / AV_TIME_BASE / 60 / 60,
			duration / AV_TIME_BASE / 60 % 60,
			duration / AV_TIME_BASE % 60
			);
		}

		public static long TimeSpanToLongDuration(TimeSpan timeLength)
		{
			// Fractional microseconds are truncated by the cast.
			return ((long)(timeLength.TotalSeconds * AV_TIME_BASE));
		}

		public static TimeSpan LongDurationToTimeSpan(long duration)
		{
			// A TimeSpan tick is 100 ns, so one microsecond is 10 ticks; 1,500,000 becomes 1.5 s.
			return (new TimeSpan(duration * 10));
		}
		#endregion

		#region files , formats

		private static List<string> ExtensionsVideo
		{
			get
			{
				if (_lstVideoExt == null)
				{
					_lstVideoExt = new List<string>();
					// Splitting on ';' and removing '*' turns "*.mp4" into ".mp4", the form
					// FileInfo.Extension returns.
					string[] ext = GetVideoFilesExtensions().Split(new char[] { ';' });
					FillListWithExtensions(ext, _lstVideoExt);
				}
				return _lstVideoExt;
			}
		}

		private static void FillListWithExtensions(string[] ext, IList<string> list)
		{
			if (ext != null)
			{
				foreach (var str in ext)
				{
					list.Add(str.Replace("*", ""));
				}
			}
		}

		private static List<string> ExtensionsAudio
		{
			get
			{
				if (_lstAudioExt == null)
				{
					_lstAudioExt = new List<string>();
					string[] ext = GetAudioFilesExtensions().Split(new char[] { ';' });
					FillListWithExtensions(ext, _lstAudioExt);
				}
				return _lstAudioExt;
			}
		}

		/// <summary>
		/// Returns dropped files plus the files directly inside any dropped folder, not its
		/// subfolders, with no extension filter; items that are neither file nor folder are
		/// dropped.
		/// </summary>
		public static string[] GetMultipleFilenameByDragEvent(DragEventArgs e)
		{
			if (e == null || e.Data == null)
				return new string[0];
			var retValue = new List<string>();
			// Data that holds no files, such as dragged text, gives no names.
			var files = e.Data.GetData(DataFormats.FileDrop) as string[] ?? new string[0];
			var droppedFiles = IdentifyFiles(files);
			var droppedFolders = IdentifyFolders(files);

			retValue.AddRange(droppedFiles);
			foreach (var folderName in droppedFolders)
			{
				var folder = new DirectoryInfo(folderName);
				retValue.AddRange(Array.ConvertAll(folder.GetFiles(), x => x.FullName));
			}
			return retValue.ToArray();
		}

		private static string[] IdentifyFolders(string[] dropItems)
		{
			var lstFolders = new List<string>();
			foreach (var item in dropItems)
			{
				if (Directory.Exists(item))
					lstFolders.Add(item);
			}

			return lstFolders.ToArray();
		}

		private static string[] IdentifyFiles(string[] dropItems)
		{
			var lstFiles = new List<string>();
			foreach (var item in dropItems)
			{
				if (File.Exists(item))
					lstFiles.Add(item);
			}
			return lstFiles.ToArray();
		}

		/// <summary>
		/// Like GetMultipleFilenameByDragEvent but on a raw path array, keeping only files whose
		/// extension is in the list chosen by Config.IsAudio.
		/// </summary>
		public static string[] BuildFileListFromDrop(string[] dropItems)
		{
			var lstFiles = new List<string>();
			//get files
			var files = IdentifyFiles(dropItems);
			//get folders
			var folders = IdentifyFolders(dropItems);
			lstFiles.AddRange(VerifyFiles(files));

			foreach (var folderName in folders)
			{
				var folder = new DirectoryInfo(folderName);
				var folderVerifiedFiles = VerifyFiles(Array.ConvertAll(folder.GetFiles(), x => x.FullName));
				lstFiles.AddRange(folderVerifiedFiles);
			}

			return lstFiles.ToArray();
		}

		private static string[] VerifyFiles(string[] files)
		{
			var lstFiles = new List<string>();
			IList<string> extensions = Config.IsAudio ? ExtensionsAudio : ExtensionsVideo;
			foreach (var file in files)
			{
				var info = new FileInfo(file);
				// The extension is lowercased before lookup, so "Clip.MP4" matches ".mp4".
				if (extensions.Contains(info.Extension.ToLowerInvariant()))
					lstFiles.Add(file);
			}
			return lstFiles.ToArray();
		}

		public static string GetSignleFilenameByDragEvent(DragEventArgs e)
		{
			var files = GetMultipleFilenameByDragEvent(e);
			if (files != null && files.Length > 0)
				return files[0];
			return string.Empty;
		}

		internal static string GetVideoFilesFormatsFilter()
		{
			return "Video files|" + GetVideoFilesExtensions();
		}

		internal static string GetAudioFilesFormatsFilter()
		{
			return "Audio files|" + GetAudioFilesExtensions();
		}

		internal static string GetAudioFilesExtensions()
		{
			return "*.aac;*.ac3;*.aea;*.amr;*.ape;*.flac;*.mp2;*.mp3;*.wav;*.wma;*.aiff;*.dts;*.ogg;*.rm;*.voc";
		}

		internal static string GetVideoFilesExtensions()
		{
			return "*.avi;*.divx;*.mpeg;*.mpg;*.mkv;*.mp4;*.m4v;*.mp4v;*.mov;*.flv;*.ts;*.m2ts;*.ogm;*.ogv;*.wmv;*.asf;*.3gp;*.3gpp";
		}

		#endregion files , formats

		public static string GetVideoNameByFile(string file)
		{
			if (string.IsNullOrEmpty(file))
				return string.Empty;
			try
			{
				Shell shell = new ShellClass();
				// A path with no backslash makes Substring throw; that is caught below and an
				// empty string returned.
				Folder folder = shell.NameSpace(file.Substring(0, file.LastIndexOf('\\')));
				FolderItems items = folder.Items();
				foreach (FolderItem2 item in items)
				{
					if (item.Path != file)
						continue;
					// Returns the shell detail at column 21 for the exactly matching path; no
					// match also gives an empty string.
					return folder.GetDetailsOf(item, 21);
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteError("Helpers::GetVideoNameByFile", "Couldn't get video file name.", ex);
			}
			return string.Empty;
		}

		public static BitmapImage CreateFileImage(string file)
		{
			BitmapImage bi = new BitmapImage();
			bi.BeginInit();
			bi.StreamSource = new MemoryStream();
			using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(file))
			using (System.Drawing.Bitmap bitmap = icon.ToBitmap())
				bitmap.Save(bi.StreamSource, System.Drawing.Imaging.ImageFormat.Png);
			// Rewound after the PNG is written so that EndInit decodes from the start of the
			// stream.
			bi.StreamSource.Position = 0;
			bi.EndInit();
			return bi;
		}

		internal static int GetCorrectSampleRate(int inputSampleRate)
		{
			int[] rates = { 8000, 11025, 16000, 22050, 32000, 44056, 44100, 47250, 48000, 50000, 50400, 88200, 96000, 176400, 192000, 352800, 2822400, 5644800 };

			// An exact table value is returned as is; otherwise the nearest, e.g. 44000 gives
			// 44056.
			if (rates.Contains(inputSampleRate))
				return inputSampleRate;
			return GetClosestSampleRate(rates, inputSampleRate);
		}

		static int GetClosestSampleRate(int[] rates, int sampleRate)
		{
			var closestRate = 0;
			// Starting at Int16.MaxValue means an input more than 32767 from every rate, such as
			// 1,000,000, returns 0; ties keep the earlier rate since the comparison is strict.
			int minDistance = Int16.MaxValue;
			int distance = Int16.MaxValue;
			foreach (var rate in rates)
			{
				distance = Math.Abs(rate - sampleRate);
				if (distance < minDistance)
				{
					closestRate = rate;
					minDistance = distance;
				}
			}

			return closestRate;
		}

		#region Creating needed folders if are not exists
		internal static void CreateNeededFolders(string outputFolder)
		{
			if (string.IsNullOrEmpty(outputFolder))
				return;

			var arrFolders = outputFolder.Split(new char[] { '\\' });
			// Needs at least three segments: "C:\Out" is left alone, while "C:\A\B" creates C:\A
			// and then C:\A\B where missing.
			if (arrFolders == null || arrFolders.Length <= 2)
				return;

			string subFolder = arrFolders[0];
			for (int i = 1; i < arrFolders.Length; i++)
			{
				subFolder += "\\" + arrFolders[i];
				if (!Directory.Exists(subFolder))
					Directory.CreateDirectory(subFolder);
			}
		} 
		#endregion
	}
}
