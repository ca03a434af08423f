// Stand-in for the Windows shell's COM objects (Shell32): lists a folder's files through
// System.IO. It knows no shell detail columns, so GetDetailsOf gives an empty string, as the
// shell does for a file without that detail.
using System.Collections;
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
        private readonly string _path;

        internal Folder(string path)
        {
            _path = path;
        }

        public FolderItems Items()
        {
            return new FolderItems(Directory.GetFileSystemEntries(_path).Select(x => new FolderItem2(x)).ToArray());
        }

        public string GetDetailsOf(object item, int column)
        {
            return string.Empty;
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
