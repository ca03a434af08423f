/*
 * Collects distinct paths of existing files in insertion order and writes them one per line to an
 * .m3u file. Saving into a folder first creates the folder chain and picks an unused file name.
 */
using System;
using System.IO;
using Sytemex.Converter.UI.Utils;
using System.Collections.Generic;
using System.Globalization;

namespace Sytemex.Converter.UI.Model
{
	public class Playlist
	{
		#region Public Methods

		public void Add(FileInfo file)
		{
			if (file == null)
				return;

			Add(file.FullName);
		}

		public void Add(string file)
		{
			if (String.IsNullOrEmpty(file))
				return;

			// Duplicates are found by exact, case-sensitive comparison, so the same path in
			// different case is added again.
			if (_itemPaths.Contains(file))
				return;

			// Existence is checked only here; a file deleted later is still written by Save.
			if (File.Exists(file) == false)
				return;

			_itemPaths.Add(file);
		}

		public void Remove(string file)
		{
			if (String.IsNullOrEmpty(file))
				return;

			if (_itemPaths.Contains(file))
				_itemPaths.Remove(file);
		}

		public string Save(DirectoryInfo folder)
		{
			Helpers.CreateNeededFolders(folder.FullName);

			return Save(GetAvailableName(folder));
		}

		public string Save(string path)
		{
			try
			{
				using (StreamWriter writer = new StreamWriter(path))
				{
					foreach (var itemPath in _itemPaths)
						writer.WriteLine(itemPath);
				}
				// Returns the written path on success and, after logging, an empty string on any
				// failure.
				return path;
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteError("SavePlaylist()", ex.Message, ex);
				return string.Empty;
			}
		}

		#endregion Public Methods

		#region Private Methods
		/// <summary>
		/// Getting available name for saving playlist tha doesn't exist
		/// </summary>
		private static string GetAvailableName(DirectoryInfo folder)
		{
			string nameFormat = "playlist{0}.m3u";

			string path = Path.Combine(folder.FullName,
						   string.Format(CultureInfo.InvariantCulture, nameFormat, ""));
			// Tries playlist.m3u first, then playlist1.m3u, playlist2.m3u and so on; if the first
			// two exist, playlist2.m3u is returned.
			int i = 1;
			while (File.Exists(path))
			{
				path = Path.Combine(folder.FullName,
						   string.Format(CultureInfo.InvariantCulture, nameFormat, i));
				i++;
			}
			return path;
		}
		#endregion Private Methods

		#region Public Properties

		private List<string> _itemPaths = new List<string>();

		#endregion Public Properties

	}
}
