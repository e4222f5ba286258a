/*
 * Carries the album and track details that MediaPlayList copies out of the media library, plus the
 * library media object, as plain get/set properties. Every string field starts as an empty string,
 * the media object as null and the duration as 0, so unset details read as empty text.
 * GetAlbumImageFile is the one method with logic: it looks in a song's folder for an album art
 * image that matches a collection ID.
 */
namespace com.alvoto.MediaPlayer.MediaLibrary
{
    using System;
    using System.IO;
    using WMPLib;

    class MediaPlayListData
    {
        string sep;
        private IWMPMedia mediaObject;
        private string albumName;
        /// <summary>
        /// MediaPlayList fills this with the AlbumIDAlbumArtist value rather than the album title.
        /// </summary>
        private string sortAlbumName;
        private string albumGenre;
        private string artistName;
        /// <summary>
        /// Artist name with a leading "The " removed, used in sort keys, while artistName keeps the
        /// full name.
        /// </summary>
        private string sortArtistName;
        private string albumImageFile;
        private string albumReleaseYear;
        private string collectionGroupID;
        private string collectionID;
        private string songTitle;
        private string songSourceFile;
        private string songImageFile;
        private string songDurationString;
        private string songComposer;
        private string songReleaseYear;
        private string songTrackNumber;
        private string songBitrate;
        private string trackingID;
        private string contentID;
        /// <summary>
        /// Length in seconds from IWMPMedia.duration; songDurationString holds the player's
        /// formatted form.
        /// </summary>
        private double songDuration;

        public MediaPlayListData()
        {
            sep = Path.DirectorySeparatorChar.ToString();
            this.albumName = "";
            this.sortAlbumName = "";
            this.albumGenre = "";
            this.artistName = "";
            this.sortArtistName = "";
            this.albumImageFile = "";
            this.albumReleaseYear = "";
            this.collectionGroupID = "";
            this.collectionID = "";
            this.songTitle = "";
            this.songSourceFile = "";
            this.songImageFile = "";
            this.songDurationString = "";
            this.songComposer = "";
            this.songReleaseYear = "";
            this.songTrackNumber = "";
            this.songBitrate = "";
            this.trackingID = "";
            this.contentID = "";

        }

        public IWMPMedia MediaObject
        {
            get { return this.mediaObject; }
            set { this.mediaObject = value; }
        }

        public string AlbumName
        {
            get { return this.albumName; }
            set { this.albumName = value; }
        }

        public string SortAlbumName
        {
            get { return this.sortAlbumName; }
            set { this.sortAlbumName = value; }
        }

        public string AlbumGenre
        {
            get { return this.albumGenre; }
            set { this.albumGenre = value; }
        }

        public string ArtistName
        {
            get { return this.artistName; }
            set { this.artistName = value; }
        }

        public string SortArtistName
        {
            get { return this.sortArtistName; }
            set { this.sortArtistName = value; }
        }

        // Looks for the large album art image beside the song file
        public string GetAlbumImageFile(string collectionID, string songSourceFile)
        {
            // Returns "Blank" when songSourceFile is not an existing file or no image matches, and
            // an empty string on an exception. Otherwise it returns the full path of the first
            // file in the song's folder matching AlbumArt*<collectionID>*Large.jpg; for ID "ABC",
            // AlbumArt_ABC_Large.jpg matches. GetFiles does not guarantee an order, so with
            // several matches the one returned is not fixed.
            string imageFile = "Blank";
            try
            {
                // File.Exists is false for a URL or a missing path, so such items get "Blank"
                // without a folder search.
                if (!File.Exists(songSourceFile))
                {
                    return imageFile;
                }

                DirectoryInfo dirInfo = new DirectoryInfo(Path.GetDirectoryName(songSourceFile));
                FileInfo[] files = dirInfo.GetFiles("AlbumArt*" + collectionID + "*Large.jpg");
                if (files.Length > 0)
                {
                    imageFile = files[0].FullName;
                }
            }
            catch (Exception ex)
            {
                imageFile = "";
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + "  - MediaPlayListData:GetAlbumImageFile");
            }
            return imageFile;
        }

        public string AlbumImageFile
        {
            get { return this.albumImageFile; }
            set { this.albumImageFile = value;  }
           
        }

        public string AlbumReleaseYear
        {
            get { return this.albumReleaseYear; }
            set { this.albumReleaseYear = value; }
        }

        public string CollectionGroupID
        {
            get { return this.collectionGroupID; }
            set { this.collectionGroupID = value; }
        }

        public string CollectionID
        {
            get { return this.collectionID; }
            set { this.collectionID = value; }
        }

        public string SongTitle
        {
            get { return this.songTitle; }
            set { this.songTitle = value; }
        }

        public string SongSourceFile
        {
            get { return this.songSourceFile; }
            set { this.songSourceFile = value; }
        }

        public string SongImageFile
        {
            get { return this.songImageFile; }
            set { this.songImageFile = value; }
        }

        public double SongDuration
        {
            get { return this.songDuration; }
            set { this.songDuration = value; }
        }

        public string SongDurationString
        {
            get { return this.songDurationString; }
            set { this.songDurationString = value; }
        }

        public string SongComposer
        {
            get { return this.songComposer; }
            set { this.songComposer = value; }
        }

        public string SongReleaseYear
        {
            get { return this.songReleaseYear; }
            set { this.songReleaseYear = value; }
        }

        public string SongTrackNumber
        {
            get { return this.songTrackNumber; }
            set { this.songTrackNumber = value; }
        }

        public string SongBitrate
        {
            get { return this.songBitrate; }
            set { this.songBitrate = value; }
        }

        public string TrackingID
        {
            get { return this.trackingID; }
            set { this.trackingID = value; }
        }

        public string ContentID
        {
            get { return this.contentID; }
            set { this.contentID = value; }
        }


    }
}
