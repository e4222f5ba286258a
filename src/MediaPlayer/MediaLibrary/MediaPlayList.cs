/*
 * Reads the Windows Media Player library through one WindowsMediaPlayerClass instance and reshapes
 * its media into SortedLists for album, artist, playlist and track views. MediaListComplete picks
 * one media item per collection group. AlbumGroupList turns that result into album lists keyed by
 * album, by artist and by artist and year, padding those three with blank entries. AlbumList
 * builds the same lists straight from the whole library without padding.
 * GetCollectionGroupPlayList expands one collection group into per-track MediaPlayListData in
 * library order, and the other methods list playlists, list an artist's songs or add a URL to the
 * library. Errors are logged through AppLog and give an empty or null result.
 */
namespace com.alvoto.MediaPlayer.MediaLibrary
{
    using System;
    using System.Collections;
    using WMPLib;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    class MediaPlayList
    {
        private WindowsMediaPlayerClass mp;

        public MediaPlayList()
        {
            this.mp = new WindowsMediaPlayerClass();
        }

        public void SetPlayListData()
        {
             
        }

        /// <summary>
        /// Keys are WM/WMCollectionGroupID values, and each value is the first IWMPMedia seen with
        /// that ID. Items with an empty ID are skipped. SortedList orders the keys, so the result
        /// is in group-ID order, not library order.
        /// </summary>
        public SortedList MediaListComplete()
        {
            SortedList resultList = new SortedList();
            String colgrpKey = "";
            try
            {
                
                IWMPPlaylist all = this.mp.getAll();

                if (all.count <= 0)
                {
                    return resultList;
                }

                for (int i = 0; i < all.count; i++)
                {

                    IWMPMedia media = all[i];
                    colgrpKey = media.getItemInfo("WM/WMCollectionGroupID");

                    if (colgrpKey.Length > 0 && (!resultList.ContainsKey(colgrpKey)))
                    {
                        resultList.Add(colgrpKey, media);
                    }

                }
            }
            catch (Exception ex)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + "  - PlayListInfo:MediaListComplete");
            }
            return resultList;
        }


        // Get the Album List for the Library collection
        public SortedList AlbumGroupList(SortedList groupList)
        {
            // Expects IWMPMedia values, as MediaListComplete returns. Returns four entries:
            // albumList keyed by AlbumIDAlbumArtist, artistAlbumList keyed by sort artist plus
            // that ID, and artistYearAlbumList keyed by sort artist, release year and ID. The
            // fourth, collectionGroupList, maps each collection group ID to a SortedList of its
            // albums. For example, artist "The Band", year "1969" and ID "X" give the keys "X",
            // "BandX" and "Band1969X".
            SortedList RetVal = new SortedList();
            String collGroupId = "";
            String albumKey = "";
            SortedList albumList = new SortedList();
            SortedList artistAlbumList = new SortedList();
            SortedList artistYearAlbumList = new SortedList();
            SortedList collectionGroupList = new SortedList();
            ArrayList grpIDs = new ArrayList();
            try
            {
                // An empty input returns an empty result that has none of the four named entries.
                if (groupList.Count <= 0)
                {
                    return RetVal;
                }

                for (int i = 0; i < groupList.Count; i++)
                {
                    IWMPMedia media = groupList.GetByIndex(i) as IWMPMedia;

                    collGroupId = media.getItemInfo("AlbumIDAlbumArtist");

                    if (collGroupId.Length > 0)
                    {

                        albumKey = media.getItemInfo("WM/AlbumArtist");
                        // Media without an album artist are skipped. Only the first media item for
                        // each album ID is turned into a MediaPlayListData.
                        if (albumKey.Length > 0 && (!albumList.Contains(collGroupId)))
                        {
                            MediaPlayListData mpld = new MediaPlayListData();
                            mpld.ArtistName = albumKey;

                            // A leading "The " is removed from the sort name only, so "The Band"
                            // sorts under "Band" while ArtistName keeps the full name.
                            if (albumKey.StartsWith("The "))
                            {
                                albumKey = albumKey.Substring(4).Trim();
                            }

                            mpld.SortArtistName = albumKey;
                            mpld.SortAlbumName = collGroupId;
                            mpld.AlbumName = media.getItemInfo("WM/AlbumTitle");
                            mpld.CollectionID = media.getItemInfo("WM/WMCollectionID");
                            mpld.CollectionGroupID = media.getItemInfo("WM/WMCollectionGroupID");
                            mpld.SongSourceFile = media.getItemInfo("SourceURL");
                            mpld.AlbumImageFile = mpld.GetAlbumImageFile(mpld.CollectionID, mpld.SongSourceFile);

                            mpld.AlbumReleaseYear = media.getItemInfo("ReleaseDateYear");
                            
                            mpld.AlbumGenre = media.getItemInfo("WM/Genre");

                            // grpIDs limits the three album lists to the first album seen in each
                            // collection group. Later albums of that group reach only
                            // collectionGroupList.
                            if (!grpIDs.Contains(mpld.CollectionGroupID))
                            {
                                grpIDs.Add(mpld.CollectionGroupID);
                                if (!albumList.Contains(collGroupId))
                                {
                                    albumList.Add(collGroupId, mpld);
                                }

                                if (!artistAlbumList.Contains(albumKey + collGroupId))
                                {
                                    artistAlbumList.Add(albumKey + collGroupId, mpld);
                                }

                                if (!artistYearAlbumList.Contains(albumKey + mpld.AlbumReleaseYear + collGroupId))
                                {
                                    artistYearAlbumList.Add(albumKey + mpld.AlbumReleaseYear + collGroupId, mpld);
                                }
                            }

                            if (!collectionGroupList.Contains(mpld.CollectionGroupID))
                            {
                                SortedList alb = new SortedList();
                                alb.Add(collGroupId, mpld);
                                collectionGroupList.Add(mpld.CollectionGroupID, alb);
                            }
                            else
                            {
                                SortedList tempList = collectionGroupList[mpld.CollectionGroupID] as SortedList;
                                if (!tempList.Contains(collGroupId))
                                {
                                    tempList.Add(collGroupId, mpld);
                                    collectionGroupList.Remove(mpld.CollectionGroupID);
                                    collectionGroupList.Add(mpld.CollectionGroupID, tempList);
                                }
                            }

                        }

                    }
                }
                // Padding runs after all real entries are added. It adds ten blank entries to each
                // of the three album lists, but not to collectionGroupList.
                this.padAlbumList(albumList);
                this.padAlbumList(artistAlbumList);
                this.padAlbumList(artistYearAlbumList);

                RetVal.Add("albumList", albumList);
                RetVal.Add("artistAlbumList", artistAlbumList);
                RetVal.Add("artistYearAlbumList", artistYearAlbumList);
                RetVal.Add("collectionGroupList", collectionGroupList);
            }
            catch (Exception ex)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + "  - PlayListInfo:AlbumGroupList");
            }
            return RetVal;
        }




        /// <summary>
        /// Builds the same four lists as AlbumGroupList, but reads every item of the library
        /// directly. collectionGroupList here holds the first IWMPMedia of each collection group
        /// instead of a list of albums, and no padding is added.
        /// </summary>
        public SortedList AlbumList()
        {
            SortedList RetVal = new SortedList();
            String collGroupId = "";
            String albumKey = "";
            SortedList albumList = new SortedList();
            SortedList artistAlbumList = new SortedList();
            SortedList artistYearAlbumList = new SortedList();
            SortedList collectionGroupList = new SortedList();
            ArrayList grpIDs = new ArrayList();
            try
            {
                IWMPPlaylist all = this.mp.getAll();

                if (all.count <= 0)
                {
                    return RetVal;
                }

                for (int i = 0; i < all.count; i++)
                {

                    IWMPMedia media = all[i];
                    collGroupId = media.getItemInfo("AlbumIDAlbumArtist");
                    if (collGroupId.Length > 0)
                    {

                        albumKey = media.getItemInfo("WM/AlbumArtist");
                        if (albumKey.Length > 0 && (!albumList.Contains(collGroupId)))
                        {
                            MediaPlayListData mpld = new MediaPlayListData();
                            mpld.ArtistName = albumKey;

                            if (albumKey.StartsWith("The "))
                            {
                                albumKey = albumKey.Substring(4).Trim();
                            }

                            mpld.SortArtistName = albumKey;
                            mpld.SortAlbumName = collGroupId;
                            mpld.AlbumName = media.getItemInfo("WM/AlbumTitle");
                            mpld.CollectionID = media.getItemInfo("WM/WMCollectionID");
                            mpld.CollectionGroupID = media.getItemInfo("WM/WMCollectionGroupID");
                            mpld.SongSourceFile = media.getItemInfo("SourceURL");
                            mpld.AlbumImageFile = mpld.GetAlbumImageFile(mpld.CollectionID, mpld.SongSourceFile);

                            mpld.AlbumReleaseYear = media.getItemInfo("ReleaseDateYear");
                            
                            mpld.AlbumGenre = media.getItemInfo("WM/Genre");

                            if (!grpIDs.Contains(mpld.CollectionGroupID))
                            {
                                grpIDs.Add(mpld.CollectionGroupID);
                                if (!albumList.Contains(collGroupId))
                                {
                                    albumList.Add(collGroupId, mpld);
                                }

                                if (!artistAlbumList.Contains(albumKey + collGroupId))
                                {
                                    artistAlbumList.Add(albumKey + collGroupId, mpld);
                                }

                                if (!artistYearAlbumList.Contains(albumKey + mpld.AlbumReleaseYear + collGroupId))
                                {
                                    artistYearAlbumList.Add(albumKey + mpld.AlbumReleaseYear + collGroupId, mpld);
                                }
                            }

                            if (!collectionGroupList.Contains(mpld.CollectionGroupID))
                            {
                                collectionGroupList.Add(mpld.CollectionGroupID, media);
                            }

                        }

                    }
                }

                RetVal.Add("albumList", albumList);
                RetVal.Add("artistAlbumList", artistAlbumList);
                RetVal.Add("artistYearAlbumList", artistYearAlbumList);
                RetVal.Add("collectionGroupList", collectionGroupList);
            }
            catch (Exception ex)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + "  - PlayListInfo:AlbumList");
            }
            return RetVal;
        }

        // Get the Library songs collection
        public SortedList GetPlayListCollection()
        {
            // Returns one entry, "playlist", holding the names of library items whose FileType is
            // exactly "wpl", in library order, with duplicates kept. If getAll or an item throws,
            // that entry is missing.
            SortedList PlayLists = new SortedList();
            ArrayList plyl = new ArrayList();
            try
            {
                IWMPPlaylist all = this.mp.getAll();

                for (int i = 0; i < all.count; i++)
                {
                    IWMPMedia media = all[i];
                    String ftype = media.getItemInfo("FileType");
                    if (ftype == "wpl")
                    {
                        plyl.Add(media.name);
                    }
                }
                PlayLists.Add("playlist", plyl);
            }
            catch (Exception ex)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + "  - PlayListInfo:GetPlayListCollection");
            }
            return PlayLists;
        }


        // Get an specific playlist from the library collection

        public SortedList GetCollectionGroupPlayList(String collectionGroupID)
        {
            // Each track of the collection group becomes a full MediaPlayListData keyed by (i + 1)
            // * 10000. The integer keys 10000, 20000, 30000 and so on keep the order
            // getByAttribute returned. An exception discards the partial list and returns null.
            SortedList albumMedia = new SortedList();
            try
            {
                IWMPPlaylist all = this.mp.getByAttribute("WM/WMCollectionGroupID", collectionGroupID);
                for (int i = 0; i < all.count; i++)
                {
                    IWMPMedia media = all[i];
                    MediaPlayListData mpld = new MediaPlayListData();
                    String artName = media.getItemInfo("WM/AlbumArtist");
                    mpld.SortArtistName = artName;
                    // A name starting with "The The" keeps its article, so it is not shortened to
                    // "The".
                    if (artName.StartsWith("The ") && (!artName.StartsWith("The The")) )
                    {
                        artName = artName.Substring(4).Trim();
                    }
                    mpld.MediaObject = media;
                    mpld.AlbumName = media.getItemInfo("WM/AlbumTitle");
                    mpld.AlbumGenre = media.getItemInfo("WM/Genre");
                    mpld.ArtistName = media.getItemInfo("WM/AlbumArtist");
                    mpld.ContentID = media.getItemInfo("WM/WMContentID");
                    mpld.TrackingID = media.getItemInfo("TrackingID");
                    mpld.SongTitle = media.name;
                    mpld.SongBitrate = media.getItemInfo("Bitrate");
                    mpld.SongComposer = media.getItemInfo("WM/Composer");
                    mpld.SongSourceFile = media.sourceURL;
                    mpld.SongDuration = media.duration;
                    mpld.SongDurationString = media.durationString;
                    mpld.AlbumReleaseYear = media.getItemInfo("ReleaseDateYear");
                    mpld.SongReleaseYear = media.getItemInfo("ReleaseDateYear");
                    mpld.SortAlbumName = media.getItemInfo("AlbumIDAlbumArtist");
                    // This overwrites the earlier SortArtistName with the name without its leading
                    // article, as in the album views.
                    mpld.SortArtistName = artName;
                    mpld.CollectionGroupID = collectionGroupID;
                    mpld.CollectionID = media.getItemInfo("WM/WMCollectionID");
                    mpld.SongTrackNumber = media.getItemInfo("WM/TrackNumber");
                    // One image lookup result serves as both the song image and the album image.
                    String albumImageFile = mpld.GetAlbumImageFile(mpld.CollectionID, mpld.SongSourceFile);
                    mpld.SongImageFile = albumImageFile;
                    mpld.AlbumImageFile = albumImageFile;
                    int iKey = (  i + 1) * 10000;
                    albumMedia.Add(iKey, mpld);
                }

            }
            catch (Exception ex)
            {
                albumMedia = null;
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + "  - PlayListInfo:GetCollectionGroupPlayList");
            }
            return albumMedia;
        }

        /// <summary>
        /// Maps each song name by the given author to its album title. When two songs share a name,
        /// the first album seen is kept. Returns null on any exception.
        /// </summary>
        public SortedList GetArtistPlayList(String Artist)
        {
            SortedList artistMedia = null;
            try
            {
                artistMedia = new SortedList();
                IWMPPlaylist all = this.mp.getByAuthor(Artist);

                Int32 count = all.count;
                for (int i = 0; i < count; i++)
                {
                    IWMPMedia media = all[i];
                    if (!artistMedia.Contains(media.name))
                    {
                        artistMedia.Add(media.name, media.getItemInfo("WM/AlbumTitle"));
                    }
                }

            }
            catch (Exception ex)
            {
                artistMedia = null;
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + "  - PlayListInfo:Album");
            }
            return artistMedia;
        }

        /// <summary>
        /// Returns true whenever mp.add does not throw. The added media itself is not returned.
        /// </summary>
        public bool AddItemToWMPLibrary(String URL)
        {
            bool RetVal = false;
            try
            {
                this.mp.add(URL);
                RetVal = true;
            }
            catch (Exception ex)
            {
                RetVal = false;
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + "  - PlayListInfo:AddItemToWMPLibrary");
            }
            return RetVal;
        }
        /// <summary>
        /// Adds five keys, "#########0" to "#########4", and five keys made of five copies of the
        /// character with code 381 followed by a digit, each with a blank MediaPlayListData.
        /// SortedList.Add throws on an existing key, so padding the same list twice fails.
        /// </summary>
        private void padAlbumList(SortedList albumList)
        {

            for (int i = 0; i < 5; i++)
            {
                String key = "#########" + i.ToString();
                MediaPlayListData mpld = new MediaPlayListData();
                albumList.Add(key, mpld);
            }

            char ch = Convert.ToChar(381);
            String r = "";
            for (int i = 0; i < 5; i++)
            {
                // r is empty, so PadRight builds a string of exactly five ch characters. For i =
                // 2, the key is those five characters followed by "2".
                String key = r.PadRight(5, ch) + i.ToString();
                MediaPlayListData mpld = new MediaPlayListData();
                albumList.Add(key, mpld);
            }
        }

    }
}
