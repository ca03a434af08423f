// Stand-in for the Windows shell's COM objects (Shell32): lists a folder's files through
// System.IO. Of the shell's detail columns it knows only the title (21), read with ffprobe; any
// other column gives an empty string, as the shell does for a file without that detail.
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Shell32
{
    public interface Shell
    {
        /// <summary>The folder at the path, or null when there is none.</summary>
        Folder NameSpace(object dir);
    }

    public class ShellClass : Shell
    {
        public Folder NameSpace(object dir)
        {
            string path = dir as string;
            return Directory.Exists(path) ? new Folder(path) : null;
        }
    }

    public class Folder
    {
        private const int TitleColumn = 21;

        private readonly string _path;

        internal Folder(string path)
        {
            _path = path;
        }

        public FolderItems Items()
        {
            return new FolderItems(Directory.GetFileSystemEntries(_path).Select(x => new FolderItem2(x)).ToArray());
        }

        /// <summary>
        /// Column 21 is the media title tag; empty when the file has none or ffprobe can't read it.
        /// </summary>
        public string GetDetailsOf(object item, int column)
        {
            var file = item as FolderItem2;
            if (column != TitleColumn || file == null)
                return string.Empty;
            var info = new ProcessStartInfo("ffprobe", "-v error -show_entries format_tags=title -of default=noprint_wrappers=1:nokey=1 \"" + file.Path.Replace("\"", "\\\"") + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
            };
            try
            {
                using (Process ffprobe = Process.Start(info))
                {
                    string title = ffprobe.StandardOutput.ReadToEnd().Trim();
                    ffprobe.WaitForExit();
                    return ffprobe.ExitCode == 0 ? title : string.Empty;
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return string.Empty;
            }
        }
    }

    public class FolderItems : IEnumerable
    {
        private readonly FolderItem2[] _items;

        internal FolderItems(FolderItem2[] items)
        {
            _items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    public class FolderItem2
    {
        internal FolderItem2(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }
}
