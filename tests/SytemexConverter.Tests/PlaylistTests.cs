// Tests of the playlist that FilesController writes for the converted files.
using System;
using System.IO;
using Sytemex.Converter.UI.Model;
using Xunit;

namespace SytemexConverter.Tests
{
    public class PlaylistTests
    {
        [Fact]
        public void SavedPlaylistListsEachExistingFileOnceUnderAFreeName()
        {
            var folder = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "playlist-" + Guid.NewGuid().ToString("N")));
            folder.Create();
            try
            {
                string first = Path.Combine(folder.FullName, "a.mp4");
                string second = Path.Combine(folder.FullName, "b.mp4");
                string taken = Path.Combine(folder.FullName, "playlist.m3u");
                File.WriteAllText(first, "");
                File.WriteAllText(second, "");
                // An existing playlist.m3u is put in place, so Save has to choose playlist1.m3u
                // and leave the old file untouched.
                File.WriteAllText(taken, "kept");
                var playlist = new Playlist();
                // The first file is added as a string, again as a duplicate, the second as a
                // FileInfo, and a missing file last. The saved list must hold only the two
                // existing files, once each, in the order added.
                playlist.Add(first);
                playlist.Add(new FileInfo(second));
                playlist.Add(first);
                playlist.Add(Path.Combine(folder.FullName, "missing.mp4"));

                string saved = playlist.Save(folder);

                Assert.Equal(Path.Combine(folder.FullName, "playlist1.m3u"), saved);
                Assert.Equal(new[] { first, second }, File.ReadAllLines(saved));
                Assert.Equal("kept", File.ReadAllText(taken));
            }
            finally
            {
                // The recursive delete sits in finally, so the folder is removed even when an
                // assertion fails.
                folder.Delete(true);
            }
        }
    }
}
