/*
 * Builds a small media library and checks how MediaPlayList groups it into album lists and lists
 * the songs of one album. Each test gets MediaLibrary.txt, which WindowsMediaPlayerClass reads
 * from the application folder, plus a Music folder with one empty song and one empty cover, and
 * Dispose removes both. Parallel runs are turned off for the whole assembly because test classes
 * share files in the application folder, such as MediaLibrary.txt, Error.log and the settings
 * files.
 */
using System;
using System.Collections;
using System.IO;
using com.alvoto.MediaPlayer.MediaLibrary;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZeroMusicPlayer.Tests
{
    public class MediaPlayListTests : IDisposable
    {
        private readonly string appDirectory = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string musicDirectory;
        private readonly string songFile;
        private readonly string coverFile;

        public MediaPlayListTests()
        {
            musicDirectory = Path.Combine(appDirectory, "Music");
            Directory.CreateDirectory(musicDirectory);
            songFile = Path.Combine(musicDirectory, "zeta1.mp3");
            coverFile = Path.Combine(musicDirectory, "AlbumArt_C1_Large.jpg");
            // Only zeta1.mp3 exists; every other row points to missing.mp3, which is never
            // created.
            File.WriteAllText(songFile, "");
            File.WriteAllText(coverFile, "");
            string missing = Path.Combine(musicDirectory, "missing.mp3");
            // Header first; Intro and Outro share collection C2 in group G2, and the two Live
            // discs are separate collections C4 and C5 in the single group G4.
            File.WriteAllLines(Path.Combine(appDirectory, "MediaLibrary.txt"), new[]
            {
                "Title\tSourceURL\tDuration\tWM/AlbumArtist\tWM/AlbumTitle\tAlbumIDAlbumArtist\tWM/WMCollectionID\tWM/WMCollectionGroupID\tReleaseDateYear\tWM/TrackNumber",
                "Zeta One\t" + songFile + "\t200\tThe Band\tZeta\tZeta*The Band\tC1\tG1\t1999\t1",
                "Intro\t" + missing + "\t61\tAlpha\tSecond\tSecond*Alpha\tC2\tG2\t2001\t1",
                "Opening\t" + missing + "\t100\tAlpha\tFirst\tFirst*Alpha\tC3\tG3\t2005\t1",
                "Live One\t" + missing + "\t300\tCoda\tLive Disc 1\tLive Disc 1*Coda\tC4\tG4\t2010\t1",
                "Live Two\t" + missing + "\t310\tCoda\tLive Disc 2\tLive Disc 2*Coda\tC5\tG4\t2010\t1",
                "Outro\t" + missing + "\t245\tAlpha\tSecond\tSecond*Alpha\tC2\tG2\t2001\t2",
            });
        }

        public void Dispose()
        {
            File.Delete(Path.Combine(appDirectory, "MediaLibrary.txt"));
            Directory.Delete(musicDirectory, true);
        }

        /// <summary>
        /// Drops five entries from each end, the blank entries around the real albums; four albums
        /// in a 14-entry list give keys at indexes 5 to 8.
        /// </summary>
        private static string[] realKeys(SortedList list)
        {
            string[] keys = new string[list.Count - 10];
            for (int i = 0; i < keys.Length; i++) keys[i] = (string)list.GetKey(i + 5);
            return keys;
        }

        [Fact]
        public void AlbumStripListsEachCollectionGroupOnceInThreeSortOrdersBetweenBlankEntries()
        {
            MediaPlayList mpl = new MediaPlayList();
            SortedList albumList = mpl.AlbumGroupList(mpl.MediaListComplete());

            SortedList artistYear = (SortedList)albumList["artistYearAlbumList"];
            // Keys are expected to start with the album artist without a leading The (Band for The
            // Band), then the year in this list; group G4 appears once, as Live Disc 1.
            Assert.Equal(new[] { "Alpha2001Second*Alpha", "Alpha2005First*Alpha", "Band1999Zeta*The Band", "Coda2010Live Disc 1*Coda" }, realKeys(artistYear));
            Assert.Equal(new[] { "AlphaFirst*Alpha", "AlphaSecond*Alpha", "BandZeta*The Band", "CodaLive Disc 1*Coda" }, realKeys((SortedList)albumList["artistAlbumList"]));
            Assert.Equal(new[] { "First*Alpha", "Live Disc 1*Coda", "Second*Alpha", "Zeta*The Band" }, realKeys((SortedList)albumList["albumList"]));
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal("", ((MediaPlayListData)artistYear.GetByIndex(i)).ArtistName);
                Assert.Equal("", ((MediaPlayListData)artistYear.GetByIndex(artistYear.Count - 1 - i)).ArtistName);
            }

            MediaPlayListData band = (MediaPlayListData)artistYear["Band1999Zeta*The Band"];
            Assert.Equal("The Band", band.ArtistName);
            // The C1 album is expected to find AlbumArt_C1_Large.jpg beside its song, while
            // Alpha's album, whose song file does not exist, is expected to get Blank.
            Assert.Equal(coverFile, band.AlbumImageFile);
            Assert.Equal("Blank", ((MediaPlayListData)artistYear["Alpha2001Second*Alpha"]).AlbumImageFile);
            // Four groups, G1 to G4, though the library holds five collections.
            Assert.Equal(4, ((SortedList)albumList["collectionGroupList"]).Count);
        }

        [Fact]
        public void OpenedAlbumListsItsSongsInLibraryOrder()
        {
            SortedList songs = new MediaPlayList().GetCollectionGroupPlayList("G2");

            // Keys step by 10000 in library order; 61 seconds is expected as 01:01 and 245 as
            // 04:05.
            Assert.Equal(new object[] { 10000, 20000 }, new ArrayList(songs.Keys).ToArray());
            MediaPlayListData first = (MediaPlayListData)songs[10000];
            MediaPlayListData second = (MediaPlayListData)songs[20000];
            Assert.Equal("Intro", first.SongTitle);
            Assert.Equal("01:01", first.SongDurationString);
            Assert.Equal("Outro", second.SongTitle);
            Assert.Equal("04:05", second.SongDurationString);
        }
    }
}
