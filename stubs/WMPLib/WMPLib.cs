// Stand-in for Windows Media Player's library (the WMPLib COM interop), which is a host program
// and cannot run here. It holds only the members that Zero MusicPlayer calls. Its library is the
// tab-separated text file MediaLibrary.txt in the program's folder: the first line names the
// attributes, every further line is one media item in library order. No file means an empty
// library.
namespace WMPLib
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    public interface IWMPMedia
    {
        string name { get; }
        string sourceURL { get; }
        double duration { get; }
        string durationString { get; }
        string getItemInfo(string bstrItemName);
    }

    public interface IWMPPlaylist
    {
        int count { get; }
        IWMPMedia this[int lIndex] { get; }
    }

    public class WindowsMediaPlayerClass
    {
        private List<IWMPMedia> library = new List<IWMPMedia>();

        public WindowsMediaPlayerClass()
        {
            string libraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MediaLibrary.txt");
            if (!File.Exists(libraryPath)) return;
            string[] lines = File.ReadAllLines(libraryPath);
            if (lines.Length == 0) return;
            string[] attributeNames = lines[0].Split('\t');
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Length > 0) library.Add(new Media(attributeNames, lines[i].Split('\t')));
            }
        }

        public IWMPPlaylist getAll()
        {
            return new Playlist(library);
        }

        public IWMPPlaylist getByAttribute(string bstrAttribute, string bstrValue)
        {
            return new Playlist(library.FindAll(media => media.getItemInfo(bstrAttribute) == bstrValue));
        }

        public IWMPPlaylist getByAuthor(string bstrAuthor)
        {
            return getByAttribute("Author", bstrAuthor);
        }

        /// <summary>
        /// Puts a new item with the given SourceURL into this player's library.
        /// </summary>
        public IWMPMedia add(string bstrURL)
        {
            Media media = new Media(new string[] { "SourceURL" }, new string[] { bstrURL });
            library.Add(media);
            return media;
        }

        private class Playlist : IWMPPlaylist
        {
            private List<IWMPMedia> items;

            public Playlist(List<IWMPMedia> items)
            {
                this.items = items;
            }

            public int count
            {
                get { return items.Count; }
            }

            public IWMPMedia this[int lIndex]
            {
                get { return items[lIndex]; }
            }
        }

        private class Media : IWMPMedia
        {
            private string[] names;
            private string[] values;

            public Media(string[] names, string[] values)
            {
                this.names = names;
                this.values = values;
            }

            public string getItemInfo(string bstrItemName)
            {
                int index = Array.IndexOf(names, bstrItemName);
                return (index < 0 || index >= values.Length) ? "" : values[index];
            }

            public string name
            {
                get { return getItemInfo("Title"); }
            }

            public string sourceURL
            {
                get { return getItemInfo("SourceURL"); }
            }

            public double duration
            {
                get
                {
                    double seconds = 0;
                    double.TryParse(getItemInfo("Duration"), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
                    return seconds;
                }
            }

            public string durationString
            {
                get
                {
                    int seconds = (int)duration;
                    return (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
                }
            }
        }
    }
}
