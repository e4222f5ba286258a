/*
 * Runs a WPF window that shows an album library as an eleven-slot cover strip and plays one
 * album's songs through a System.Windows.Media.MediaPlayer. The constructor asks for EULA
 * acceptance, then runs the license or evaluation check, applies saved settings and loads
 * albumList; Window_Loaded creates the player and enters selection mode. Navigation shifts
 * firstAlbumIndex and rebuilds the strip, whose slot 5 holds the center album; selecting that
 * album loads its songs and switches to play mode with twelve song rows. Playback commands share
 * isPlaying, isPlayerPaused, isFastForwardRewind and indexCurrentMediaItem, and DispatcherTimers
 * on the UI thread run the volume fade-in, position display, fast seek, view fades and evaluation
 * pop-ups.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Media;
using WMPLib;
using com.alvoto.MediaPlayer.MediaLibrary;
using System.Diagnostics;
using System.Collections.Generic;
using com.alvoto.MediaPlayer.UI;

namespace com.alvoto.MediaPlayer.Player
{
   public partial class PlayerMainWindow : Window
   {

        /// <summary>
        /// The constructor replaces this with the primary screen's working area. Its width and
        /// height then bound scaleWindow and checkDesktopPosition, so the 800 and 640 defaults hold
        /// only until the constructor runs.
        /// </summary>
        System.Drawing.Rectangle maxScreenRectangle = new System.Drawing.Rectangle();
        double maxScreenWidth = 800;
        double maxScreenHeight = 640;
        /// <summary>
        /// Each size step multiplies both dimensions by 1.10, or divides them by it; a
        /// 500-pixel-wide window grows to 550 and shrinks back to 500.
        /// </summary>
        double windowScaleFactor = 1.10;

        /// <summary>
        /// playerMode is an int, so comparisons with these values cast them with (int).
        /// </summary>
        private enum PlayerMode { PlayMode=0, SelectionMode=1 }
        /// <summary>
        /// Slot 5 is the middle of strip slots 0 to 10, so getAlbumDisplayList sets
        /// centerAlbumIndex to the first shown index plus this count.
        /// </summary>
        private const int STEPSTOCENTERALBUM = 5;
        /// <summary>
        /// The number of albumFlowImage_ slots in the strip, all of which fillAlbumFlowDisplay
        /// fills.
        /// </summary>
        private const int MAXALBUMDISPLAYCOUNT = 11;
        /// <summary>
        /// Key into albumList that picks the sorted album list to show.
        /// setMediaSortCriteriaContextMenu resets any value other than artistYearAlbumList,
        /// artistAlbumList and albumList to artistYearAlbumList.
        /// </summary>
        private string mediaSortCriteria = "artistYearAlbumList";
        /// <summary>
        /// Starts at 3, which matches neither PlayerMode value, so the key handler and the strip
        /// fader ignore it until Window_Loaded calls setGridSelectionView.
        /// </summary>
        private int playerMode=3;
        /// <summary>
        /// Each PlayerPlay copies this into browseWhilePlaying. When it is true, going back to the
        /// strip keeps the music playing, and the return-to-playback button and the end-of-song
        /// handler can switch the view back.
        /// </summary>
        private bool continuePlayDuringSelection = true;
        /// <summary>
        /// When the selected album's last song ends, true restarts the album from its first song
        /// and false stops playback.
        /// </summary>
        private bool isContinuesPlayback = true;
        private const int DIRECTIONFASTFORWARD = 1;
        private const int DIRECTIONFASTREWIND = -1;
        private const double VOLUMECHANGESTEP = 0.05;
        private const double MAXVOLUME = 1.0;
        private const double MINVOLUME = 0.0;
        private const string UNKNOWNSTATE = "Unknown";
        /// <summary>
        /// Created in Window_Loaded rather than in the constructor, so code reached from the
        /// constructor must not use it.
        /// </summary>
        private System.Windows.Media.MediaPlayer myMediaPlayer=null;
        private DispatcherTimer timerDemo = null;
        private DispatcherTimer timerSongPosition = null;
        private DispatcherTimer timerVolumeSubtleIncrease = null;
        private DispatcherTimer timerAlbumDisplayFader = null;
        private DispatcherTimer timerFastForwardRewind=null;
        /// <summary>
        /// Position in albumSelectedSongList of the song to play or now playing. It is -1 until an
        /// album is selected, which sets it to 0.
        /// </summary>
        private int indexCurrentMediaItem = -1;
        /// <summary>
        /// Number of song rows, named Song_0 to Song_11 and found with FindName; one page of the
        /// song list shows at most this many.
        /// </summary>
        private int MaxDisplaySongTitles=12;
        private bool licAccepted = false;
        /// <summary>
        /// Maps each sort-criterion name to its own SortedList of MediaPlayListData albums, as
        /// returned by AlbumGroupList. It is null when loading the library failed.
        /// </summary>
        private SortedList albumList = null;
        /// <summary>
        /// The albums now in the strip, keyed by their absolute index in the sorted list. Integer
        /// keys sort ascending, so GetByIndex(0) is the leftmost slot.
        /// </summary>
        private SortedList albumDisplayList = null;
        /// <summary>
        /// Songs of the album chosen in the strip. indexCurrentMediaItem and the Tag of each song
        /// row are positions in this list.
        /// </summary>
        private SortedList albumSelectedSongList = null;
        private double albumFlowColumnWidth;
        private double albumFlowRowHeight;
        /// <summary>
        /// True only while playback that was started with continuePlayDuringSelection set is still
        /// running; PlayerStop clears it.
        /// </summary>
        private bool browseWhilePlaying = false;
        /// <summary>
        /// Absolute song indexes of the last and first rows on the current page, kept by
        /// setSelectedAlbumSongInfo. checkSongListPosition compares the target song with them to
        /// decide whether to scroll.
        /// </summary>
        private int indexSongListLastVisible;
        private int indexSongListFirstVisible;
        /// <summary>
        /// Row number 0 to 11, not the song index, of the highlighted song, set by
        /// setSongHighlight.
        /// </summary>
        private int indexSongListCurrentPlayback;
        private string companyName = "ALVOTO Database & Software Solutions";
        private string appName = "Zero MusicPlayer Copilot";
        private string playerStatus = "Waiting...";
        private double playerVolume = 0.5;
        /// <summary>
        /// Absolute index of the leftmost strip album. Navigation changes it first and then
        /// rebuilds the strip, and getAlbumDisplayList derives lastAlbumIndex and centerAlbumIndex
        /// from it.
        /// </summary>
        private int firstAlbumIndex;
        private int lastAlbumIndex;
        private int presentPlaybackAlbumIndex;
        private int maxAlbumIndex;
        private int centerAlbumIndex;
        /// <summary>
        /// Album count of the list for the criterion active when the library was loaded; only
        /// InitializeMediaPlayer sets it.
        /// </summary>
        private int maxAlbumCount;
        private bool isPlaying = false;
        /// <summary>
        /// Paired with isPlaying, which PlayerPause also sets true, this marks a paused song.
        /// PlayerPlay reads the pair as a song to resume.
        /// </summary>
        private bool isPlayerPaused = false;
        private bool isPlayerMuted = false;
        private bool isLicenseValid = false;
        private double copilotDesktopLocationLeft = 100;
        private double copilotDesktopLocationTop = 100;
        /// <summary>
        /// The saved factor is applied once at startup. currentCopilotScaleFactor is the running
        /// product of every scaleWindow step; resetWindowSize sets it back to 1, and it is saved on
        /// close.
        /// </summary>
        private double copilotScaleFactor = 1.0;
        private double currentCopilotScaleFactor = 1.0;
        private double copilotOpacity = 1.0;

        /// <summary>
        /// Each fast-seek tick jumps 0.6 s forward or 1.2 s back. Ticks come every 0.3 s while
        /// playback goes on, so forward runs at about three times normal speed, and rewinding loses
        /// about 0.9 s of position per tick.
        /// </summary>
        private TimeSpan tsFastForward = TimeSpan.FromSeconds(0.6);
        private TimeSpan tsFastRewind = TimeSpan.FromSeconds(1.2);
        private TimeSpan tsTimerFastForwardRewind = TimeSpan.FromSeconds(0.3);
        private int directionFastForwardRewind = DIRECTIONFASTFORWARD;
        /// <summary>
        /// Fast seek halves the current volume; stopFastForwardRewind sets it back to playerVolume.
        /// </summary>
        private double volumeFastForwardRewindFactor = 0.5;
        private bool isFastForwardRewind;
        /// <summary>
        /// XAML size, read in the constructor before any saved scaling; resetWindowSize goes back
        /// to it.
        /// </summary>
        private double initWindowWidth;
        private double initWindowHeight;
        private string appDirectory = "";
        private MediaPlayList mpl;
        private bool demoFormStarted = false;
        private bool isWindowsVistaOrHigher = false;
        private bool showHelpAtStart = false;
        /// <summary>
        /// Cover path of strip slot 5 from the last fill that reached that slot;
        /// doAlbumSelectedAnimation shows it as the selected album's image.
        /// </summary>
        string fnCenterAlbumArt = "";
        /// <summary>
        /// Opacity change per 10 ms fader tick. Going back to the strip raises opacity from 0 to
        /// 0.99 in about 18 ticks; the play-view fade uses 1.2 times the step, 0.066, and takes
        /// about 15.
        /// </summary>
        double opacityChangeStep = 0.055;
        /// <summary>
        /// Volume reached so far by the fade-in. It climbs 0.01 per tick and returns to 0 once the
        /// target is reached.
        /// </summary>
        double tempVolume = 0;

        /// <summary>
        /// Creates the timers, records the initial size, the application directory and the screen
        /// working area, then asks for EULA acceptance. startProgram runs only after acceptance and
        /// needs the screen size read just before it, because restoring saved settings scales and
        /// moves the window.
        /// </summary>
        public PlayerMainWindow()
        {
   
            InitializeComponent();

            timerSongPosition = new DispatcherTimer();
            timerSongPosition.Tick += new EventHandler(timerSongPosition_Tick);
            
            timerVolumeSubtleIncrease = new DispatcherTimer();
            timerVolumeSubtleIncrease.Tick += new EventHandler(timerVolumeSubtleIncrease_Tick);
            // At 10 ms per tick, a target volume of 0.5 needs about 50 ticks, so the fade takes at
            // least half a second; a DispatcherTimer never ticks sooner than its interval.
            timerVolumeSubtleIncrease.Interval = TimeSpan.FromMilliseconds(10);
            timerVolumeSubtleIncrease.IsEnabled = false;

            timerAlbumDisplayFader = new DispatcherTimer();
            timerAlbumDisplayFader.Tick += new EventHandler(timerAlbumDisplayFader_Tick);

            timerFastForwardRewind = new DispatcherTimer();
            timerFastForwardRewind.Tick += new EventHandler(timerFastForwardRewind_Tick);
            timerFastForwardRewind.Interval = tsTimerFastForwardRewind;
            timerFastForwardRewind.IsEnabled = false;

            appDirectory = AppDomain.CurrentDomain.BaseDirectory;

            // Read before startProgram applies a saved scale, so resetWindowSize returns to the
            // XAML size rather than to the restored one.
            this.initWindowWidth = Width;
            this.initWindowHeight = Height;

            this.maxScreenRectangle = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            maxScreenWidth = maxScreenRectangle.Width;
            maxScreenHeight = maxScreenRectangle.Height;

            // If the EULA is declined, licAccepted stays false: startProgram is skipped here and
            // Window_Loaded closes the window.
            licAccepted = checkEulaAccepted();
            if (licAccepted)startProgram();
        }

        //start the program after EULA is signed 
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Returning after Close keeps the player and view setup below from running in a
                // window that is closing.
                if (!licAccepted) { Close(); return; }
            }
            catch (Exception) { }

            // Created only after acceptance. Its MediaEnded handler moves playback on to the next
            // song.
            myMediaPlayer = new System.Windows.Media.MediaPlayer();
            myMediaPlayer.MediaOpened += new EventHandler(myMediaPlayer_MediaOpened);
            myMediaPlayer.MediaEnded += new EventHandler(myMediaPlayer_MediaEnded);
            myMediaPlayer.Changed += new EventHandler(myMediaPlayer_Changed);
            myMediaPlayer.MediaFailed += new EventHandler<ExceptionEventArgs>(myMediaPlayer_MediaFailed);
            myMediaPlayer.BufferingStarted += new EventHandler(myMediaPlayer_BufferingStarted);
            myMediaPlayer.BufferingEnded += new EventHandler(myMediaPlayer_BufferingEnded);

            // A 1 ms interval asks the dispatcher to refresh the position display as often as it
            // can. Before media opens, NaturalDuration has no TimeSpan, and
            // getSongPositionInPercent catches the resulting exception and reports 0.
            timerSongPosition.Interval = TimeSpan.FromMilliseconds(1);
            timerSongPosition.IsEnabled = true;
            myMediaPlayer.Volume = playerVolume;
            setVolumeDisplay(playerVolume);
            btnContinuesPlayback.IsChecked = isContinuesPlayback;
            // Sets playerMode from its initial 3 to SelectionMode, so keys and fades start
            // working.
            setGridSelectionView();
            // Stores the strip row and column star sizes before any fade shrinks them; the fader
            // caps growth at these values and restores them.
            albumFlowRowHeight = albumFlowRow.Height.Value;
            albumFlowColumnWidth = albumFlowColumn.Width.Value;
        }

        //remove caption bar
        private void setWindowSettings()
        {
            // Does nothing once checkWindowsVersion has set isWindowsVistaOrHigher. Otherwise it
            // removes the caption and sets a black background, and any exception is swallowed.
            if (isWindowsVistaOrHigher) return;
          
            try
            {
                WindowStyle = System.Windows.WindowStyle.None;
                Background.Background = new SolidColorBrush(Colors.Black);
                AllowsTransparency = false;
            }
            catch (System.Exception e)
            {
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // isPlaying is also true while paused, so a paused song is stopped as well before the
            // settings are saved.
            if (isPlaying) PlayerStop();
            saveCopilotSettings();
        }

        private void LeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left button isn't pressed, so the handler returns first in
            // that case.
            if (e.LeftButton == MouseButtonState.Released)  return;
            DragMove();
        }
     
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // A maximized window isn't kept: it returns to Normal state at its XAML size.
            if (WindowState == WindowState.Maximized)
            {
                resetWindowSize();
                return;
            }
        }

        private void scaleWindow(double scaleFactor)
        {
            // The limits are checked before the step, so one step can pass them: a window 5 pixels
            // narrower than the screen still grows by 10 percent. At the minimum only growing is
            // allowed, and at the screen width only shrinking.
            if((Width <= MinWidth) && (scaleFactor < 1.0))return;
            if ((Width >= maxScreenWidth) && (scaleFactor > 1.0))return;

            Width *= scaleFactor;
            Height *= scaleFactor;
            // Keeps the running product; for example 1.1 times 1.1 gives 1.21, which
            // saveCopilotSettings stores.
            currentCopilotScaleFactor *= scaleFactor;
            // Pulls the resized window back inside the working area.
            checkDesktopPosition();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void startProgram()
        {
            try
            {
                checkMediaPlayerVersion();
                isLicenseValid = checkLicense();
                // Without a valid license file, IsBetaEvaluation still counts as licensed until
                // its fixed time has passed. The five-minute interruption timer starts only when
                // both checks fail.
                if (!isLicenseValid) isLicenseValid = IsBetaEvaluation;
                if (!isLicenseValid)demoTimerSet();

                // Saved settings are applied before startPlayer loads albumList. The sort radio
                // button checked during that step therefore finds albumList null and doesn't
                // rebuild the strip yet.
                setCopilotSettings();
                startPlayer();
               
            }
            catch (Exception e)
            {
                AppLog log = new AppLog();
                // Any failure ends the startup steps with only this log line; the window still
                // opens with whatever state was reached.
                log.writeToErrorLog(e.Message + "  " + Application.Current.StartupUri.ToString()+"  ZeroMusicPlayer:startProgram");
                return;
            }
        }
           
        private void startPlayer()
        {
            try
            {
                    // A null albumList doesn't stop the steps below: maxAlbumCount stays 0, the
                    // strip is filled with empty slots, and the center labels keep their text.
                    albumList=InitializeMediaPlayer();
                    // The strip starts at index 4, so album 9 is centered. With fewer than 19
                    // albums the start becomes the count minus 15, clamped at 0: 17 albums give 2,
                    // centering album 7, and 10 albums give 0.
                    firstAlbumIndex = 4;
                    if (maxAlbumCount < 19) firstAlbumIndex = maxAlbumCount - 15;
                    if (firstAlbumIndex < 0) firstAlbumIndex = 0;
                    setAlbumDisplay();
            }
            catch (Exception e)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + "  ZeroMusicPlayer:startPlayer");
                return;
            }
        }

        private void setAlbumDisplay()
        {
            try
            {
                // Order matters: getAlbumDisplayList recomputes firstAlbumIndex, lastAlbumIndex
                // and centerAlbumIndex, and setCenterAlbumInfo then reads centerAlbumIndex.
                albumDisplayList = getAlbumDisplayList(mediaSortCriteria, firstAlbumIndex);
                fillAlbumFlowDisplay(albumDisplayList);
                setCenterAlbumInfo(mediaSortCriteria, centerAlbumIndex);
            }
            catch (System.Exception e)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + "  ZeroMusicPlayer:setAlbumDisplay");
            }
        }

        private SortedList InitializeMediaPlayer()
        {
            // entrypoint holds the last step reached, so the log line shows where loading failed.
            string entrypoint = "0";
            SortedList albumList=null;
            
            try
            {
                entrypoint = "2";
                mpl = new MediaPlayList();
                entrypoint = "3";
                SortedList completeSongList = mpl.MediaListComplete();

                albumList = mpl.AlbumGroupList(completeSongList);

                // The criterion key must exist in albumList. Otherwise the as-cast gives null,
                // reading Count throws, and the catch returns null with the status text set.
                SortedList albumSortedList = albumList[mediaSortCriteria] as SortedList;

                entrypoint = "5";
                maxAlbumCount = albumSortedList.Count;
                entrypoint = "6";
            }
            catch (Exception e)
            {
                albumList = null;
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + " - ZeroMusicPlayer:InitializeMediaPlayer" + " : Entrypoint " + entrypoint); 
                // Whatever caused the failure, this same status text is set.
                playerStatus = "Wrong Windows Media Player version";
            }
            return albumList;
        }

        private void albumListToFile(SortedList  sl)
        {
            // Writes each key with its position and the list size to the error log, one line per
            // entry.
            AppLog log = new AppLog();
                            for (int i = 0; i < sl.Count; i++)
                            {
                                string key = sl.GetKey(i) as string;
                                log.writeToErrorLog(i.ToString() + ": " + key + ": " + sl.Count);
                            }
        }

        private void fillAlbumFlowDisplay(SortedList list)
        {
            int listCount= list.Count;
            
            try
            {
                string imagePath = "";

                // All eleven slots are written on each call. Slots past the end of the list get a
                // null image, which clears any cover left from an earlier fill.
                for (int i = 0; i < MAXALBUMDISPLAYCOUNT; i++)
                {
                    BitmapImage bitMapImage = null;

                    if (i < listCount)
                    {
                        // Items are taken by position. That matches slot order because
                        // getAlbumDisplayList keys them by ascending absolute index.
                        MediaPlayListData item = list.GetByIndex(i) as MediaPlayListData;
                        imagePath = item.AlbumImageFile;
                        // fnCenterAlbumArt changes only when the list has at least six entries; a
                        // shorter list leaves the earlier center cover path in place.
                        if (i == STEPSTOCENTERALBUM) fnCenterAlbumArt = imagePath;
                        // An empty path, which getAlbumDisplayList sets for albums without a
                        // cover, leaves the slot blank.
                        if (imagePath.Length > 0)
                        bitMapImage = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));
                    }

                    string imageName = "albumFlowImage_" + i.ToString();
                    string imageShadowName = "albumFlowShadowImage_" + i.ToString();

                    // The same bitmap goes to the cover and to its shadow, and the flow control
                    // finds both by name.
                    albumFlowControl.SetAlbumFlowImage(bitMapImage, imageName);
                    albumFlowControl.SetAlbumFlowImage(bitMapImage, imageShadowName);
                }
            }
            catch (System.Exception e)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + " - ZeroMusicPlayer:fillDisplay " + listCount.ToString());
            }
        }
       
        private SortedList getAlbumDisplayList(string listName,int startIndex)
        {
            SortedList albumDisplayList=null;
            try
            {
                albumDisplayList = new SortedList();
                // With no library loaded, the caller gets an empty list and the strip index fields
                // keep their old values.
                if (albumList == null) return albumDisplayList;

                // Shows eleven albums from startIndex. Near the end of the list, the window
                // becomes the last six entries, so the center slot holds the final album. With 30
                // albums and startIndex 22, maxIndex 33 is too large, so startIndex becomes 24,
                // maxIndex 30, and the center index 29.
                int maxIndex = startIndex + MAXALBUMDISPLAYCOUNT;
                if (maxIndex >  maxAlbumCount)
                {
                    startIndex = maxAlbumCount - 6;
                    maxIndex = maxAlbumCount;
                }
                
                SortedList albumSortedList = albumList[listName] as SortedList;
                for (int i = startIndex; i < maxIndex; i++)
                {
                    // MediaPlayListData is a reference type, as the as-cast requires, so the
                    // image-path changes below are made to the object held in albumList.
                    MediaPlayListData item = albumSortedList.GetByIndex(i) as MediaPlayListData;
                    string fileName = item.AlbumImageFile;
                    if (fileName.Length > 0)
                    {
                        // A cover path whose file no longer exists is pointed at
                        // BlankAlbumCover.jpg in the Settings folder of the application directory.
                        if (!File.Exists(fileName))
                        {
                            string fn = appDirectory;
                            char directorySeparator = System.IO.Path.DirectorySeparatorChar;
                            string ds = directorySeparator.ToString();
                            if (!fn.EndsWith(ds)) fn += ds;
                            fn = appDirectory + "Settings"+ ds+"BlankAlbumCover.jpg";
                            item.AlbumImageFile = fn;
                        }
                    }
                    else
                    {
                        item.AlbumImageFile = "";
                    }
                    // Keys are absolute list indexes, which gives the ascending order that
                    // fillAlbumFlowDisplay relies on.
                    albumDisplayList.Add(i, item);
                 }

              // These are set only after the loop finishes; an exception in the loop leaves the
              // previous strip indexes.
              firstAlbumIndex = startIndex;
                    lastAlbumIndex = maxIndex - 1;
                    centerAlbumIndex = startIndex + STEPSTOCENTERALBUM;
               
            }
            catch (System.Exception e)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + " - ZeroMusicPlayer:getAlbumDisplayList");
            }
            return albumDisplayList;
        }

        private void setCenterAlbumInfo(string listName, int index)
        {
            try
            {
                // Any exception is swallowed and leaves the labels unchanged; this includes a null
                // album when albumList is null.
                MediaPlayListData album = getSelectedAlbum(listName, index);

                string artistName = album.ArtistName;
                if (artistName.Length < 1) artistName = "";
                lblCenterAlbumGroupName.Text = artistName;

                string albumName = album.AlbumName;
                // Removing the disc tags gives both discs of an album the same name, and Trim
                // drops the leftover spaces, so "Best Of Disc 1" shows "Best Of".
                albumName = albumName.Replace("Disc 1", "").Trim();
                albumName = albumName.Replace("Disc 2", "").Trim();
                if (albumName.Length < 1) albumName = "";
                lblCenterAlbumName.Text = albumName;
            }
            catch (Exception er)
            {
            }
        }

        private int searchArtistMedia(string listName, string startAlphabet)
        {
            int index = -1;

            try
            {
                // Keys are enumerated in sorted order, so the first key starting with the letter
                // has the lowest index. StartsWith compares case-sensitively, using the current
                // culture.
                SortedList albumSortedList = albumList[listName] as SortedList;
                IDictionaryEnumerator enu = albumSortedList.GetEnumerator();
                while (enu.MoveNext())
                {
                    string artistName = enu.Key.ToString();
                    if (artistName.StartsWith(startAlphabet))
                    {
                        index = albumSortedList.IndexOfKey(artistName);
                        // Subtracting 5 makes the match land in the centre slot. The first real
                        // album, after the five blank entries, gives 0; -1 means no match.
                        index = index - MAXALBUMDISPLAYCOUNT / 2;
                        return index;
                    }
                }
            }
            catch (System.Exception e)
            {
                index = -1;
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + " - ZeroMusicPlayer:searchArtistMedia");
            }

            return index;
        }
                         
        /// <summary>
        /// Loads the center album's songs and switches to the playback view without starting
        /// playback. isPlaying is cleared, so a following PlayerPlay opens the first song instead
        /// of toggling pause.
        /// </summary>
        private void CenterAlbumSelected() 
        {
            try
            {
                MediaPlayListData album = getSelectedAlbum(mediaSortCriteria, centerAlbumIndex);
                // An album with an empty collection group ID, such as a blank strip entry, can't
                // be selected.
                if (album.CollectionGroupID.Length < 1) return;

                albumSelectedSongList = mpl.GetCollectionGroupPlayList(album.CollectionGroupID);

                indexCurrentMediaItem = 0;
                indexSongListCurrentPlayback = 0;
                isPlaying = false;
                isPlayerPaused = false;

                setSelectedAlbumInfo();
                setSelectedAlbumSongInfo(indexSongListCurrentPlayback);
                setGridPlaybackView();
                // Runs after isPlaying is cleared, because doAlbumSelectedAnimation sets the
                // selected cover only when nothing is playing.
                doAlbumSelectedAnimation();
            }
            catch (System.Exception e)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + "  - ZeroMusicPlayer:CenterAlbumSelected");
            }
        }

        private void setSelectedAlbumInfo()
        {
            try
            {
                MediaPlayListData album = getSelectedAlbum(mediaSortCriteria, centerAlbumIndex);
                lblSelectedAlbumGroupName.Text = album.ArtistName;
                
                // Removes the disc tags the same way as the center labels.
                string albumName = album.AlbumName.Replace("Disc 1", "").Trim();  
                albumName = albumName.Replace("Disc 2", "").Trim();
                lblSelectedAlbumName.Text = albumName;
            }
            catch (System.Exception e)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + " - ZeroMusicPlayer:setSelectedAlbumInfo");
            }
        }

        /// <summary>
        /// Fills the song rows from a clamped start and stores each row's absolute song index in
        /// its Tag. The start is pulled back so the last page is full: with 20 songs, a start of 15
        /// becomes 8 and the rows show songs 8 to 19. With fewer than 12 songs the start is 0.
        /// </summary>
        private void setSelectedAlbumSongInfo(int songListStartIndex)
        {
            try
            {
                int songNumber = songListStartIndex + MaxDisplaySongTitles;
                if (songNumber > albumSelectedSongList.Count) songListStartIndex = albumSelectedSongList.Count - MaxDisplaySongTitles;
                if (songListStartIndex < 0) songListStartIndex = 0;
                songNumber = songListStartIndex;
                string obj = "Song_";
                for (int i = 0; i < MaxDisplaySongTitles; i++)
                {
                    obj = "Song_" + i.ToString();
                    AlbumPlaybackInfo albumPlaybackInfo = this.FindName(obj) as AlbumPlaybackInfo;
                    // A missing row control ends the fill early, before the visible-range fields
                    // below are updated.
                    if (albumPlaybackInfo == null) return;
                    
                    // Comparing the row number with the count works because the start was clamped:
                    // with 7 songs, rows 7 to 11 are hidden.
                    if(i < albumSelectedSongList.Count)
                    {
                        MediaPlayListData title = albumSelectedSongList.GetByIndex(songNumber) as MediaPlayListData;
                        albumPlaybackInfo.SongDurationText  = title.SongDurationString;
                        albumPlaybackInfo.SongIndexText = title.SongTrackNumber + ":";
                        albumPlaybackInfo.SongTitelText = title.SongTitle;
                        // Song_PreviewMouseDown and setSongHighlight read this Tag back as the
                        // song index.
                        albumPlaybackInfo.Tag = songNumber;
                        songNumber++;
                        albumPlaybackInfo.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        albumPlaybackInfo.Visibility = Visibility.Hidden;
                    }
                }

                indexSongListFirstVisible = songListStartIndex;
                // The song scroll buttons appear only when the album has more songs than there are
                // rows.
                if (albumSelectedSongList.Count > MaxDisplaySongTitles)
                {
                    indexSongListLastVisible = indexSongListFirstVisible + MaxDisplaySongTitles-1;
                    gridAlbumSongNavigation.Visibility = Visibility.Visible;
                }
                else
                {
                    indexSongListLastVisible = albumSelectedSongList.Count - 1;
                    gridAlbumSongNavigation.Visibility = Visibility.Hidden;
                }
             }
            catch (System.Exception e)
            {
                    AppLog log = new AppLog();
                    log.writeToErrorLog(e.Message + " - ZeroMusicPlayer:setSelectedAlbumSongInfo ");
            }
        }

        /// <summary>
        /// Clicking a row plays that song. isPlaying is cleared so PlayerPlay opens the new source
        /// instead of pausing. The first highlight still uses the previous index, and PlayerPlay
        /// redraws it for the clicked song.
        /// </summary>
        private void Song_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            AlbumPlaybackInfo albumPlaybackInfo = (AlbumPlaybackInfo)sender;
            if (albumPlaybackInfo == null) return;

            setSongHighlight();
               
                indexCurrentMediaItem = (int)albumPlaybackInfo.Tag;
                if (isPlaying)isPlaying = false; 
                PlayerPlay();
        }

        /// <summary>
        /// Clears every row, then colors the row whose Tag equals indexCurrentMediaItem and lights
        /// its lamp only while isPlaying. If the current song is on another page, no row is
        /// highlighted and indexSongListCurrentPlayback keeps its old value.
        /// </summary>
        private void setSongHighlight()
        {
            setSongListInitialProperties();

            for (int i = 0; i < MaxDisplaySongTitles; i++)
            {
                string obj = "Song_" + i.ToString();
                AlbumPlaybackInfo albumPlaybackInfo = this.FindName(obj) as AlbumPlaybackInfo;
                if (albumPlaybackInfo == null) continue;
                int index = (int)albumPlaybackInfo.Tag;
                if (index == indexCurrentMediaItem)
                {
                    SolidColorBrush brush= new SolidColorBrush(Colors.SteelBlue);
                    albumPlaybackInfo.Foreground = brush;
                    if (isPlaying) albumPlaybackInfo.IndicatorLamp.Visibility = Visibility.Visible;
                    indexSongListCurrentPlayback = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Sets every row to white text with its lamp hidden, stopping at the first missing row
        /// control.
        /// </summary>
        private void setSongListInitialProperties()
        {
            string obj = "";
            for (int i = 0; i < MaxDisplaySongTitles; i++)
            {
                obj = "Song_" + i.ToString();
                AlbumPlaybackInfo albumPlaybackInfo = this.FindName(obj) as AlbumPlaybackInfo;
                if (albumPlaybackInfo == null) return;
                SolidColorBrush brush = new SolidColorBrush(Colors.White);
                albumPlaybackInfo.Foreground = brush;
                albumPlaybackInfo.IndicatorLamp.Visibility = Visibility.Hidden;
             }
        }

        /// <summary>
        /// Returns null when no library is loaded. If the lookup throws, for example for an index
        /// outside the list, it returns the empty MediaPlayListData created first; callers' own try
        /// blocks absorb what follows.
        /// </summary>
        private MediaPlayListData getSelectedAlbum(string listName, int index)
        {
            MediaPlayListData album = new MediaPlayListData();
            try
            {
                if (albumList == null) return null;
                SortedList albumSortedList = albumList[listName] as SortedList;
                
                album = albumSortedList.GetByIndex(index) as MediaPlayListData;
            }
            catch (System.Exception e)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + " - ZeroMusicPlayer:getSelectedAlbum ");
            }
            return album;
       }

        /// <summary>
        /// Scrolls just far enough that the song at indexCurrentMediaItem plus steps is on the
        /// page. With rows 0 to 11 shown, current song 11 and steps 1, the target 12 is one past
        /// the last row, so the page starts at 1. A target already on the page changes nothing.
        /// </summary>
        private void checkSongListPosition(int steps)
        {
            try
            {
                int expectedPosition=indexCurrentMediaItem+steps;
                if (expectedPosition > indexSongListLastVisible)
                {
                    steps = expectedPosition - indexSongListLastVisible;
                    scrollSongList(steps);
                    return;
                }
                if (expectedPosition < indexSongListFirstVisible)
                {
                    steps = expectedPosition - indexSongListFirstVisible;
                    scrollSongList(steps);
                    return;
                }
                
            }
            catch (System.Exception e)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + "  - ZeroMusicPlayer:checkIndexPositionSongList");
            }
        }

        /// <summary>
        /// Starts the help launch on a worker thread, so the external process starts off the UI
        /// thread.
        /// </summary>
        private void StartHelpThread()
        {
            ThreadStart threadDelegate = new ThreadStart(showHelp);
            System.Threading.Thread helpThread = new System.Threading.Thread(threadDelegate);
            helpThread.Start();
        }

        /// <summary>
        /// Builds the path Help\ZeroHelp.html under the application directory and starts a process
        /// with it; failures, such as a missing file, are only logged.
        /// </summary>
        private void showHelp()
        {
            try
            {
                char directorySeparator = System.IO.Path.DirectorySeparatorChar;
                string ds = directorySeparator.ToString();
                string helpPath = appDirectory;
                if (!helpPath.EndsWith(ds)) helpPath += ds;
                helpPath += "Help\\ZeroHelp.html";

                Process process = new Process();
                process.StartInfo.FileName = helpPath;
                process.StartInfo.WorkingDirectory = helpPath;
                process.Start();
            }
            catch (System.Exception e)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + " - ZeroMusicPlayer:showHelp");

            }
        }

        /// <summary>
        /// Runs from the five-minute timer. The modal dialog blocks the window until it closes;
        /// then the paused song continues from where it stopped, because PlayerPlay sees the same
        /// source.
        /// </summary>
        private void demoInterruptPlayback()
        {
            try
            {
                // demoFormStarted prevents a second dialog. ShowDialog runs a nested message loop
                // in which the timer can tick again. Nothing interrupts when the license is valid
                // or nothing is playing, paused included.
                if (!isLicenseValid && !demoFormStarted && isPlaying && !isPlayerPaused)
                {
                    demoFormStarted = true;
                    // PlayerPlay sets PlayMode; browsing the strip with the music on stays so.
                    int modeBeforeDemo = playerMode;
                    PlayerPause();
                    DemoForm demoForm = new DemoForm();
                    demoForm.ShowDialog();
                    PlayerPlay();
                    playerMode = modeBeforeDemo;
                    demoFormStarted = false;
                }
            }
            catch (System.Exception e)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + " - ZeroMusicPlayer:terminateEvaluationPlayback");
            }
        }

        private void demoTimerSet()
        {
            //demo pop up every 5 min. interrupts playback
            timerDemo = new DispatcherTimer();
            // startProgram creates this timer only when neither a license nor the evaluation
            // period applies. Its ticks run on the UI thread.
            timerDemo.Tick += new EventHandler(timerDemo_Tick);
            timerDemo.Interval = TimeSpan.FromMinutes(5); 
            timerDemo.IsEnabled = true;
            timerDemo.Start();
        }

        private void timerDemo_Tick(object sender, EventArgs e)
        {
            demoInterruptPlayback();
        }

        /// <summary>
        /// Takes the text before the first dot of the product version, so "3.2.1" gives 3. An empty
        /// version gives 100. A version without a dot makes Remove throw, which also gives 100. A
        /// non-numeric part such as "x.1" gives 0, because TryParse sets its output to 0 when it
        /// fails.
        /// </summary>
        private int getApplicationMajorVersion()
        {
            int appMajorVer = 100;
           
            try
            {
                string appVersion = System.Windows.Forms.Application.ProductVersion;
                if (appVersion.Length > 0)
                {
                    appVersion = appVersion.Remove(appVersion.IndexOf('.'));
                    int.TryParse(appVersion, out appMajorVer);
                }
            }
            catch (System.Exception e)
            {
                appMajorVer = 100;
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + "  ZeroMusicPlayer:getApplicationMajorVersion");
            }
            return appMajorVer;
        }

        /// <summary>
        /// Asks the license component to create a file in the user's desktop folder, with the
        /// machine name as product name and the application's major version. A failure is logged
        /// and returns false.
        /// </summary>
        private bool makeNewLicenseFile()
        {
            bool lc = false; 
            try{
                string folder = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string company = System.Environment.MachineName;
                string product = company;
                int majorVersion = getApplicationMajorVersion();
                Copilot.License license = new Copilot.License();
                lc =license.CreateLicenseFile( folder, product, majorVersion);
            }
            catch (System.Exception e)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + "  ZeroMusicPlayer:makeNewLicenseFile");
            }
            return lc;
        }

        /// <summary>
        /// Validates the license file for the current major version. The new-license and
        /// purchase-key menu items are shown only when that fails, and a license request is then
        /// written too. Any exception counts as an invalid license.
        /// </summary>
        private bool checkLicense()
        {
            bool lc = false;
            try
            {
                int appMajorVersion=getApplicationMajorVersion();
                Copilot.License license = new Copilot.License();
                lc = license.ValidateLicenseFile(appMajorVersion);
                if (lc)
                {
                    ctxMenuNewLicense.Visibility = Visibility.Collapsed;
                    ctxMenuNewLicense.IsEnabled = false;
                    ctxMenuPurchaseOrderKey.Visibility = Visibility.Collapsed;
                    ctxMenuPurchaseOrderKey.IsEnabled = false;
                }
                else
                {
                    ctxMenuNewLicense.Visibility = Visibility.Visible;
                    ctxMenuNewLicense.IsEnabled = true;
                    ctxMenuPurchaseOrderKey.Visibility = Visibility.Visible;
                    ctxMenuPurchaseOrderKey.IsEnabled = true;
                }
                if (!lc)
                {
                    license.WriteLicenseRequest();
                }
            }
            catch (System.Exception e)
            {
                lc = false;
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + "  ZeroMusicPlayer:checkLicense");
            }
            return lc;
        }

        /// <summary>
        /// Shows the EULA dialog only when acceptance isn't already recorded, and reads the answer
        /// from the dialog after it closes. An exception counts as not accepted, which closes the
        /// window when it loads.
        /// </summary>
        private bool checkEulaAccepted()
        {
            bool la = false;
            try
            {
                EulaAccepted accepted = new EulaAccepted();
                la = accepted.CheckEulaAccepted();
                if (!la)
                {
                    EULA eula = new EULA();
                    eula.ShowDialog();
                    la = eula.EulaAccepted;
                }
            }
            catch (System.Exception e)
            {
                la=false;
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + "  ZeroMusicPlayer:checkLicenseAccepted");
            }
            return la;
        }

        /// <summary>
        /// Lets the user pick a .zlf file and copies it over the license file path, replacing any
        /// file there. A cancelled dialog leaves FileName empty, so nothing is copied, but the
        /// license is checked again either way and the menu items updated.
        /// </summary>
        private void saveNewLicense()
        {
            try
            {
                Copilot.License license = new Copilot.License();
                string licenseFilePath = license.LicenseFilePath;

                System.Windows.Forms.OpenFileDialog saveFileDialog1 = new System.Windows.Forms.OpenFileDialog();
                saveFileDialog1.Title = "Save New License File";
                saveFileDialog1.Filter = "Zero license files (*.zlf)|*.zlf";
                saveFileDialog1.Multiselect = false;
                saveFileDialog1.ShowDialog();
                string selectedFile = saveFileDialog1.FileName;
                if (selectedFile.Length > 0)File.Copy(selectedFile, licenseFilePath, true);
                isLicenseValid = checkLicense();
            }
            catch (System.Exception e)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + "  ZeroMusicPlayer:saveNewLicense");
            }
        }

        //beta version with a limited evaluation period
        private bool IsBetaEvaluation
        {
            // Compares the current UTC time, as a Windows file time, with a fixed constant in the
            // same unit; the result is true only before that instant.
            get
            {
                bool isBetaEvaluation = false;
                long auditDate = 129198240001000000;
                long dateNow = DateTime.Now.ToFileTimeUtc();
               
                if (auditDate > dateNow) isBetaEvaluation = true ;
    
                return isBetaEvaluation;
            }
        }

        /// <summary>
        /// Sets isWindowsVistaOrHigher only for major version 6 or above. Versions 5.0, 5.1 and any
        /// other 5.x, such as 5.2, leave it false, as does a failure.
        /// </summary>
        private void checkWindowsVersion()
        {
            isWindowsVistaOrHigher = false;
            try
            {
                Version version = Environment.OSVersion.Version;
                string windowsVersion=version.Major.ToString()+"."+version.Minor.ToString();
                switch (windowsVersion)
                {
                    case "5.0":
                        break;
                    case "5.1":
                        break;
                        // Windows Vista or above
                    default:
                        if (version.Major > 5)
                        {
                            isWindowsVistaOrHigher = true;
                        }
                        break;
                }
            }
            catch(System.Exception e)
            {
                isWindowsVistaOrHigher = false;
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + " - ZeroMusicPlayer:getWindowsVersion");
            }
        }

        private bool checkMediaPlayerVersion()
        {
            bool isVersionOk = false;
            return isVersionOk;
        }

        private void btnPlay_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PlayerPlay();
        }

        /// <summary>
        /// During a fast seek, pause only ends the seek. Otherwise isPlaying stays true with
        /// isPlayerPaused set, a pair PlayerPlay reads as a song to resume. The volume left at 0 is
        /// raised again by the fade-in that PlayerPlay starts.
        /// </summary>
        private void PlayerPause()
        {
            if (isFastForwardRewind) { isFastForwardRewind = !isFastForwardRewind; stopFastForwardRewind(); return; }
            myMediaPlayer.Volume = MINVOLUME;
            Thread.Sleep(50);
            myMediaPlayer.Pause();
            isPlaying = true;
            isPlayerPaused = true;
            btnPause.Visibility = Visibility.Hidden;
            btnPlay.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Works as a toggle: during a fast seek it ends the seek, and while a song plays unpaused
        /// it pauses. Otherwise it opens the song at indexCurrentMediaItem only when its URI
        /// differs from the current source, so a paused song resumes at its position and a new
        /// index starts from the beginning.
        /// </summary>
        private void PlayerPlay()
        {
            if (isFastForwardRewind) { isFastForwardRewind = !isFastForwardRewind; stopFastForwardRewind(); return; }
            if (isPlaying && !isPlayerPaused) { PlayerPause();return; }
           
            myMediaPlayer.Volume = MINVOLUME;
            Thread.Sleep(50);
            string sourceFile = getPlayingAlbumSongSourceFile(indexCurrentMediaItem);
            
            // The Uri constructor needs an absolute path or URI here; a relative path throws.
            Uri uriFile = new Uri(sourceFile);
            string source = "";
            if (myMediaPlayer.Source != null) source = myMediaPlayer.Source.ToString();

            if (uriFile.ToString() != source)
            {
                Thread.Sleep(50);
                myMediaPlayer.Open(uriFile);
                // Opening a new source also shows the playback view and sets PlayMode, for example
                // when a song ends while the strip is being browsed.
                setGridPlaybackView();
            }
            setPlaybackNormalSpeed();
            myMediaPlayer.Play();
            playerMode = (int)PlayerMode.PlayMode;
            btnPlay.Visibility = Visibility.Hidden;
            btnPause.Visibility = Visibility.Visible;
            isPlaying = true;
            isPlayerPaused = false;
            // browseWhilePlaying takes the menu setting each time playback starts, so changing the
            // setting affects the next start, not the running song.
            browseWhilePlaying = continuePlayDuringSelection;
            setSongHighlight();
            // The volume was set to 0 above; the fade-in timer raises it in steps of 0.01 up to
            // playerVolume.
            timerVolumeSubtleIncrease.IsEnabled = true;
            timerVolumeSubtleIncrease.Start();
            timerSongPosition.Start();

        }

        private void btnPause_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PlayerPause();
        }

        /// <summary>
        /// Reads albumSelectedSongList.Count, so an album must already be selected. It also sets
        /// PlayMode, which the fader and the key handler read.
        /// </summary>
        private void setGridPlaybackView()
        {
            playerMode=(int)PlayerMode.PlayMode;
            gridAlbumFlowBandAlbumText.Visibility = Visibility.Hidden;

            gridDurationVolumeBar.Visibility = Visibility.Visible;
            gridPlaybackControlButtons.Visibility = Visibility.Visible;
            gridSelectionNavigationButtons.Visibility = Visibility.Hidden;

            gridDurationVolumeBar.Visibility = Visibility.Visible;
            gridAlbumSongInfo.Visibility = Visibility.Visible;
            gridPlaybackAlbumInfo.Visibility = Visibility.Visible;
            if (albumSelectedSongList.Count > MaxDisplaySongTitles)
            {
                gridAlbumSongNavigation.Visibility = Visibility.Visible;
            }
            else
            {
                gridAlbumSongNavigation.Visibility = Visibility.Hidden;
            }
            btnRetutnToPlayBack.Visibility = Visibility.Hidden;
            btnRetutnToSelection.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The selected cover is replaced only when nothing is playing, so going back to the
        /// playback view during play keeps the playing album's cover even after the strip has
        /// moved. The center slot images are cleared, and fadeInAlbumFlow fills them again.
        /// </summary>
        private void doAlbumSelectedAnimation()
        {
            if (!isPlaying)
            {
                BitmapImage bitMapImage = new BitmapImage(new Uri(fnCenterAlbumArt, UriKind.RelativeOrAbsolute));
                albumSelectedControl.SetAlbumSelectedImage(bitMapImage); 
            }
            albumSelectedControl.MoveAlbumSelectedDirection = 1;
            
            //empty center BitmapImage src for "InitializeAnimationAlbumSelectedParameters" method
            albumFlowControl.SetAlbumFlowImage(null, "albumFlowImage_5");
            albumFlowControl.SetAlbumFlowImage(null, "albumFlowShadowImage_5");

            setTimerAlbumDisplayFadeAnimation();
            albumSelectedControl.InitilizeAnimationAlbumSelectedParameters();
        }

        /// <summary>
        /// Restarts the 10 ms fader. doAlbumDisplayFade reads playerMode on each tick, so the mode
        /// may be set just after this call.
        /// </summary>
        private void setTimerAlbumDisplayFadeAnimation()
        {
            timerAlbumDisplayFader.Interval = TimeSpan.FromMilliseconds(10);
            timerAlbumDisplayFader.IsEnabled = true;
            timerAlbumDisplayFader.Start();
        }

        /// <summary>
        /// In selection mode each tick raises the strip's opacity by 0.055, grows its row by 1.3
        /// and dims the selected album. In play mode the selected album gains 0.066 while the strip
        /// loses 0.165 and its row shrinks by 0.75. The timer stops once the gaining opacity
        /// reaches 0.99; then both opacities snap to 1 and 0, and in selection mode the strip's row
        /// and column sizes are restored.
        /// </summary>
        private void doAlbumDisplayFade()
        {
            double newOpacity=0.0;
            if(playerMode==(int)PlayerMode.SelectionMode)
            {
            newOpacity = gridAlbumFlow.Opacity+opacityChangeStep;
            gridAlbumFlow.Opacity = newOpacity;

            doAlbumDisplayResizeRow(1.3);

            gridAlbumSelected.Opacity = gridAlbumSelected.Opacity - opacityChangeStep;
            }
            
            if(playerMode==(int)PlayerMode.PlayMode)
            {
            newOpacity = gridAlbumSelected.Opacity+1.2*opacityChangeStep;
            gridAlbumSelected.Opacity = newOpacity;
            gridAlbumFlow.Opacity = gridAlbumFlow.Opacity-3.0*opacityChangeStep;

            // Fifteen play-mode ticks shrink the row to about 0.75^15, or 0.013 of its height.
            // Growing back by 1.3 per tick takes about 17 selection ticks, and the snap at the end
            // restores the stored size exactly.
            doAlbumDisplayResizeRow(0.75);
            }

            if (newOpacity >= 0.99)
            {
                timerAlbumDisplayFader.IsEnabled = false;
                timerAlbumDisplayFader.Stop();
                    if (playerMode == (int)PlayerMode.PlayMode)
                    {
                        gridAlbumSelected.Opacity = 1.0;
                        gridAlbumFlow.Opacity = 0.0;
                    }
                    if (playerMode == (int)PlayerMode.SelectionMode)
                    {
                        gridAlbumSelected.Opacity = 0.0;
                        gridAlbumFlow.Opacity = 1.0;
                        albumFlowColumn.Width = new GridLength(albumFlowColumnWidth, GridUnitType.Star);
                        albumFlowRow.Height = new GridLength(albumFlowRowHeight, GridUnitType.Star);
                    }
            }
        }
        /// <summary>
        /// Scales the strip column's star width by the factor and caps growth at the width stored
        /// in Window_Loaded.
        /// </summary>
        private void doAlbumDisplayResizeColumn(double sizeFactor)
        {
            GridLength width=albumFlowColumn.Width;
            double val=width.Value*sizeFactor;
            albumFlowColumn.Width=new GridLength(val, GridUnitType.Star);
            if (val >=  albumFlowColumnWidth)
            {
                albumFlowColumn.Width = new GridLength(albumFlowColumnWidth, GridUnitType.Star);
            }
        }

        /// <summary>
        /// Scales the row the same way, capped at the stored height; shrinking has no lower limit.
        /// </summary>
        private void doAlbumDisplayResizeRow(double sizeFactor)
        {
            GridLength height = albumFlowRow.Height;
            double val = height.Value * sizeFactor;
            albumFlowRow.Height = new GridLength(val, GridUnitType.Star);
            if (val >= albumFlowRowHeight)
            {
                albumFlowRow.Height = new GridLength(albumFlowRowHeight, GridUnitType.Star);
            }
        }

        private void timerAlbumDisplayFader_Tick(object sender, EventArgs e)
        {
            doAlbumDisplayFade();
        }

        /// <summary>
        /// The return-to-playback button shows only while isPlaying is set, which is also the case
        /// while paused.
        /// </summary>
        private void setGridSelectionView()
        {
            playerMode = (int)PlayerMode.SelectionMode;
            gridAlbumFlowBandAlbumText.Visibility = Visibility.Visible;
            gridDurationVolumeBar.Visibility = Visibility.Hidden;
            gridPlaybackControlButtons.Visibility = Visibility.Hidden;
            gridSelectionNavigationButtons.Visibility = Visibility.Visible;  
            
            gridDurationVolumeBar.Visibility = Visibility.Hidden;
            gridAlbumSongInfo.Visibility = Visibility.Hidden;
            gridPlaybackAlbumInfo.Visibility = Visibility.Hidden;
            gridAlbumSongNavigation.Visibility = Visibility.Hidden;
            btnRetutnToPlayBack.Visibility = Visibility.Hidden;
            btnRetutnToSelection.Visibility = Visibility.Hidden;
            if (isPlaying)
            {
                btnRetutnToPlayBack.Visibility = Visibility.Visible;
                btnRetutnToSelection.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The strip is filled before the fade starts, which puts back the center covers that
        /// doAlbumSelectedAnimation cleared. setGridSelectionView then sets SelectionMode, which
        /// the first fader tick reads.
        /// </summary>
        private void PlayerReturnToSelection()
        {
            fadeInAlbumFlow();
            setGridSelectionView();
        }

        private void fadeInAlbumFlow(){
            fillAlbumFlowDisplay(albumDisplayList);
            setTimerAlbumDisplayFadeAnimation();
        } 
        
        /// <summary>
        /// Throws when no album is selected or the index is outside the song list.
        /// </summary>
        private string getPlayingAlbumSongSourceFile(int index)
        {
            MediaPlayListData albumItem = albumSelectedSongList.GetByIndex(index) as MediaPlayListData;
            return albumItem.SongSourceFile;  
        }

        private void btnStop_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PlayerStop();
        }

        /// <summary>
        /// Stops playback, clears the playing flags and goes back to the album's first song with no
        /// row highlighted. The volume stays at 0 until the next PlayerPlay fades it in.
        /// </summary>
        private void PlayerStop()
        {
            myMediaPlayer.Volume = MINVOLUME;
            Thread.Sleep(100);
            myMediaPlayer.Stop();
            isPlayerPaused = false;
            isPlaying = false;
            isFastForwardRewind = false;
            btnPause.Visibility = Visibility.Hidden;
            btnPlay.Visibility = Visibility.Visible;
            setPlaybackNormalSpeed();
            indexCurrentMediaItem = 0;
            indexSongListCurrentPlayback = 0;
            setSongListInitialProperties();
            browseWhilePlaying = false;
        }
       
        private void setPlaybackNormalSpeed()
        {
            myMediaPlayer.SpeedRatio = 1.0;
        }

        private void btnFastForward_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PlayerFastForward();
        }

        /// <summary>
        /// Forward has no end check here; reaching the end raises MediaEnded, which ends the seek.
        /// Rewind stops when the position after the jump would be 1 s or less: at 2.0 s, 2.0 minus
        /// 1.2 gives 0.8, so the seek ends without jumping.
        /// </summary>
        private void setPlayerFastForwardRewind()
        {
            if (directionFastForwardRewind == DIRECTIONFASTFORWARD) myMediaPlayer.Position = myMediaPlayer.Position.Add(tsFastForward);
            if (directionFastForwardRewind == DIRECTIONFASTREWIND) 
            {
                TimeSpan temp = myMediaPlayer.Position.Subtract(tsFastRewind);
                if (temp.TotalMilliseconds <= 1000)
                {
                    isFastForwardRewind = false;
                    stopFastForwardRewind();
                    return;
                }
                myMediaPlayer.Position = myMediaPlayer.Position.Subtract(tsFastRewind);
            }
        }

        /// <summary>
        /// The flag is toggled whatever the previous direction was, so pressing either seek button
        /// while any seek runs stops that seek. The direction is set first.
        /// </summary>
        private void PlayerFastForward()
        {
            directionFastForwardRewind = DIRECTIONFASTFORWARD;
            isFastForwardRewind = !isFastForwardRewind;
            if (isFastForwardRewind)
            {
                startFastForwardRewind();
            }
            else stopFastForwardRewind();
        }

        private void PlayerFastRewind()
        {
            directionFastForwardRewind = DIRECTIONFASTREWIND;
            isFastForwardRewind = !isFastForwardRewind;
            if (isFastForwardRewind)
            {
                startFastForwardRewind();
            }
            else stopFastForwardRewind();
        }

        /// <summary>
        /// The play button shows during the seek, so the next play or pause click goes through
        /// PlayerPlay or PlayerPause, and both end the seek.
        /// </summary>
        private void startFastForwardRewind()
        {
            timerFastForwardRewind.IsEnabled = true;
            timerFastForwardRewind.Start();
            myMediaPlayer.Volume =myMediaPlayer.Volume * volumeFastForwardRewindFactor;
            btnPause.Visibility = Visibility.Hidden;
            btnPlay.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Restores playerVolume and shows the pause button, whatever the state was before the
        /// seek.
        /// </summary>
        private void stopFastForwardRewind()
        {
            timerFastForwardRewind.Stop();
            timerFastForwardRewind.IsEnabled = false;
            myMediaPlayer.Volume = playerVolume;
            btnPause.Visibility = Visibility.Visible;
            btnPlay.Visibility = Visibility.Hidden;
        }

        private void timerFastForwardRewind_Tick(object sender, EventArgs e)
        {
            setPlayerFastForwardRewind();
        }

        private void btnNextSong_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PlayerPlayNextSong();
        }

        /// <summary>
        /// Scrolls the page first if needed, then moves the index; past the last song it wraps to 0
        /// and shows the first page, so with 10 songs index 9 becomes 0. When nothing is playing,
        /// only the highlight moves, and the volume stays at 0 until the next play.
        /// </summary>
        private void PlayerPlayNextSong()
        {
            myMediaPlayer.Volume = MINVOLUME;
            Thread.Sleep(100);
            checkSongListPosition(1);
            indexCurrentMediaItem++;
            if (indexCurrentMediaItem > albumSelectedSongList.Count - 1)
            {
                indexCurrentMediaItem = 0;
                setSelectedAlbumSongInfo(indexCurrentMediaItem);
            }
            setSongHighlight();
            if (isPlaying)
            {
                isPlaying = false; //to release processing of the PlayerPlay-function
                PlayerPlay();
            }
        }

        private void btnPreviousSong_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PlayerPlayPreviousSong();
        }
   
        /// <summary>
        /// Before the first song, wraps to the last one and asks for a page starting there.
        /// setSelectedAlbumSongInfo pulls that back to a full last page: with 20 songs, index 19
        /// shows rows for songs 8 to 19.
        /// </summary>
        private void PlayerPlayPreviousSong()
        {
            myMediaPlayer.Volume = MINVOLUME;
            Thread.Sleep(100);
            checkSongListPosition(-1);
            indexCurrentMediaItem--;
            if (indexCurrentMediaItem < 0)
            {
                indexCurrentMediaItem = albumSelectedSongList.Count - 1;
                setSelectedAlbumSongInfo(indexCurrentMediaItem);
            }
            setSongHighlight();
            if (isPlaying)
            {
                isPlaying = false; //to release processing of the PlayerPlay-function
                PlayerPlay();
            }     
        }

        private void btnFastBackwardSong_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PlayerFastRewind();
        }

        /// <summary>
        /// Takes effect when the current album's last song ends.
        /// </summary>
        private void btnContinuesPlayback_Click(object sender, RoutedEventArgs e)
        {
            isContinuesPlayback = (bool)btnContinuesPlayback.IsChecked; 
        }

        private void btnVolumeDown_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PlayerVolumeDown();
        }

        /// <summary>
        /// Steps down by 0.05 and stops at 0: 0.5 becomes 0.45, and 0.03 becomes 0.
        /// </summary>
        private void PlayerVolumeDown()
        {
            double temp = playerVolume - VOLUMECHANGESTEP;
            if (temp <= MINVOLUME)
            {
                playerVolume = MINVOLUME;
            }
            else
            {
                playerVolume = temp;
            }
            setVolume();
        }

        private void btnVolumeUp_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PlayerVolumeUp();
        }

        /// <summary>
        /// Steps up by 0.05 and stops at 1: 0.97 becomes 1.0.
        /// </summary>
        private void PlayerVolumeUp()
        {
            double temp = playerVolume + VOLUMECHANGESTEP;
            if (temp <= MAXVOLUME)
            {
                playerVolume = temp;
            }
            else
            {
                playerVolume = MAXVOLUME;
            } 
            setVolume();
        }

        private void setVolume()
        {
            // Snaps the volume down to a multiple of 0.05. For example, 0.37 gives 37/5 = 7.4,
            // truncated to 7, times 0.05 = 0.35. Rounding before the truncation and after the
            // multiplication removes floating residue such as 10.999999999999998 or
            // 0.35000000000000003, so a step never loses a whole 0.05.
            double tmp = Math.Truncate(Math.Round(playerVolume * 100 / (VOLUMECHANGESTEP*100), 6));
            tmp = tmp * VOLUMECHANGESTEP;
            tmp = Math.Round(tmp, 2, MidpointRounding.ToEven);
            playerVolume = tmp;
            myMediaPlayer.Volume = playerVolume;
            setVolumeDisplay(playerVolume);
        }
 
        /// <summary>
        /// The click's horizontal fraction becomes the volume, with no 0.05 grid. A click at 37
        /// percent sets 0.37; a later up step gives 0.42, which setVolume snaps to 0.40.
        /// </summary>
        private void volumeBarSong_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point mousePosition = e.GetPosition(volumeBarSong);
            double totalWidth = volumeBarSong.ActualWidth;
            double percentOfVolume = mousePosition.X / totalWidth;
            changeVolume(percentOfVolume);
        }

        /// <summary>
        /// Uses the fraction as given, without clamping.
        /// </summary>
        private void changeVolume(double percentOfVolume)
        {
            playerVolume = percentOfVolume *MAXVOLUME;
            myMediaPlayer.Volume = playerVolume;
            setVolumeDisplay(playerVolume);
        }

        /// <summary>
        /// Draws the level with a hard edge: the highlight color up to the volume offset and dim
        /// gray from 0.01 further on, so 0.4 fills the left 40 percent. When muted, the filled part
        /// is red. FindResource throws if colorBaseHighlights isn't defined.
        /// </summary>
        private void setVolumeDisplay(double volume)
        {
            LinearGradientBrush myLinearGradientBrush = new LinearGradientBrush();
            myLinearGradientBrush.StartPoint = new Point(0, 0);
            myLinearGradientBrush.EndPoint = new Point(1, 0);
            GradientStopCollection myGradientStopCollection = new GradientStopCollection();
            GradientStop gradientStop1 = new GradientStop();
            GradientStop gradientStop2 = new GradientStop();
            gradientStop1.Color = (Color)FindResource("colorBaseHighlights");
            if (isPlayerMuted) gradientStop1.Color = System.Windows.Media.Color.FromArgb(240, 255, 0, 0);
            System.Drawing.Color col = System.Drawing.Color.DimGray;
            gradientStop2.Color = System.Windows.Media.Color.FromRgb(col.R, col.G, col.B);
            gradientStop1.Offset = volume;
            gradientStop2.Offset = volume + 0.01;
            myGradientStopCollection.Add(gradientStop1);
            myGradientStopCollection.Add(gradientStop2);
            myLinearGradientBrush.GradientStops = myGradientStopCollection;
            volumeBarSong.Fill = myLinearGradientBrush;
        }

    private void timerVolumeSubtleIncrease_Tick(object sender, EventArgs e)
        {
            setMediaPlayerVolumeSlowly(playerVolume);
        }

    /// <summary>
    /// Each call raises the player's volume by 0.01 until it reaches the target, then sets the
    /// target exactly, stops the timer and resets the counter. tempVolume isn't reset when a new
    /// fade starts partway through one, so that fade goes on from the reached value.
    /// </summary>
    private void setMediaPlayerVolumeSlowly(double volume)
        {
            try
            {
                tempVolume += 0.01;
                if (tempVolume >= volume)
                {
                    timerVolumeSubtleIncrease.Stop();
                    timerVolumeSubtleIncrease.IsEnabled = false;
                    myMediaPlayer.Volume = volume;
                    playerVolume = myMediaPlayer.Volume; 
                    tempVolume = 0.0;
                }
                else
                {
                    myMediaPlayer.Volume = tempVolume;
                }
            }
            catch (System.Exception e)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + "  - ZeroMusicPlayer:setMediaPlayerVolume");
            }
        }

    /// <summary>
    /// Toggles mute without changing playerVolume, and redraws the bar so its color shows the mute
    /// state.
    /// </summary>
    private void setPlayerMuted()
        {
            isPlayerMuted = !isPlayerMuted;
            myMediaPlayer.IsMuted = isPlayerMuted;
            setVolumeDisplay(playerVolume) ;

        }

    private void progressBarSong_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point mousePosition = e.GetPosition(progressBarSong);
            double totalWidth = progressBarSong.ActualWidth;
            double percentOfSong = mousePosition.X / totalWidth;
            changeSongPlayPosition(percentOfSong);
            setSongProgressBarDisplay(percentOfSong);
        }

    /// <summary>
    /// Seeks to the clicked fraction of the song, clamped between 0 and 1; a click at the middle of
    /// a 4-minute song seeks to 2:00. If the media has no duration yet, reading its TimeSpan throws
    /// and the click is ignored.
    /// </summary>
    private void changeSongPlayPosition(double percentOfSong)
        {
            try
            {
                Duration duration = myMediaPlayer.NaturalDuration;
                TimeSpan ts = duration.TimeSpan;
                double minutes = ts.TotalMinutes * percentOfSong;
                if (percentOfSong > 1.0)
                {
                    minutes = ts.TotalMinutes * 1.0;
                }
                else if (percentOfSong < 0.0)
                {
                    minutes = ts.TotalMinutes * 0.0;
                }
                myMediaPlayer.Position = TimeSpan.FromMinutes(minutes);
            }
            catch (Exception e) { }
        }

    /// <summary>
    /// On each position tick, updates the elapsed-time text and the progress bar.
    /// </summary>
    private void timerSongPosition_Tick(object sender, EventArgs e)
        {
            setSongPositionText();
            double posInPercent = getSongPositionInPercent();
            setSongProgressBarDisplay(posInPercent);
        }

    /// <summary>
    /// Returns the position as a fraction of the song's length, not in seconds. It is 0 when the
    /// duration is 0 or not yet known.
    /// </summary>
    private double getSongPositionInPercent()
        {
            double songPositionInSeconds = 0.0;
            try
            {
                TimeSpan ts1 = myMediaPlayer.Position;
                Duration duration = myMediaPlayer.NaturalDuration;
                TimeSpan ts2 = duration.TimeSpan;

                if (ts2.TotalMinutes > 0.0) songPositionInSeconds = ts1.TotalMinutes / ts2.TotalMinutes;
            }
            catch (Exception e)
            {
            }
            return songPositionInSeconds;
        }

    private void setSongPositionText()
        {
            TimeSpan ts = myMediaPlayer.Position;
            string pos = getMinutesAndSeconds(ts);
            lblDurationText.Text = pos;
        }

    /// <summary>
    /// Uses only the minutes and seconds components, zero-padded: 3 min 7 s gives "03:07", and 1 h
    /// 5 min 30 s shows "05:30".
    /// </summary>
    private string getMinutesAndSeconds(TimeSpan time)
        {
            string str = "";
            string zeroPaddingMinutes, zeroPaddingSeconds;

            zeroPaddingMinutes = time.Minutes.ToString().PadLeft(2, '0');
            zeroPaddingSeconds = time.Seconds.ToString().PadLeft(2, '0');
            str = zeroPaddingMinutes + ":" + zeroPaddingSeconds;
            return str;
        }

    /// <summary>
    /// Draws the same hard-edged gradient as the volume bar, here for the position fraction.
    /// </summary>
    private void setSongProgressBarDisplay(double positionInPercent)
        {
            LinearGradientBrush localLinearGradientBrush = new LinearGradientBrush();
            localLinearGradientBrush.StartPoint = new Point(0, 0);
            localLinearGradientBrush.EndPoint = new Point(1, 0);
            GradientStopCollection myGradientStopCollection = new GradientStopCollection();
            GradientStop gradientStop1 = new GradientStop();
            GradientStop gradientStop2 = new GradientStop();
         gradientStop1.Color = (Color)FindResource("colorBaseHighlights");
            System.Drawing.Color col = System.Drawing.Color.DimGray;
            gradientStop2.Color = System.Windows.Media.Color.FromRgb(col.R, col.G, col.B);
            gradientStop1.Offset = positionInPercent;
            gradientStop2.Offset = positionInPercent + 0.01;
            myGradientStopCollection.Add(gradientStop1);
            myGradientStopCollection.Add(gradientStop2);
            localLinearGradientBrush.GradientStops = myGradientStopCollection;
            progressBarSong.Fill = localLinearGradientBrush;
        }

    /// <summary>
    /// Moves on to the next song; at the album's end it either restarts from the first page or
    /// stops. If the strip is being browsed with browseWhilePlaying set, the view first switches
    /// back to playback. isPlaying is cleared before PlayerPlay so that it opens the next source
    /// instead of pausing.
    /// </summary>
    private void myMediaPlayer_MediaEnded(object sender, EventArgs e)
        {
            if (isFastForwardRewind)
            {
                isFastForwardRewind = false;
                stopFastForwardRewind();
            }
            indexCurrentMediaItem++;
            if (indexCurrentMediaItem < albumSelectedSongList.Count)
            {
                // Called after the increment with 0 steps, so the new current song itself is
                // scrolled into view.
                checkSongListPosition(0);
                if (playerMode == (int)PlayerMode.SelectionMode && browseWhilePlaying)
                {
                    setGridPlaybackView();
                    doAlbumSelectedAnimation();
                }
                isPlaying = false;
                PlayerPlay();
                return;
            }
            else
            {
                if (isContinuesPlayback)
                {
                    indexSongListFirstVisible = 0;
                    indexCurrentMediaItem = 0;
                    setSelectedAlbumSongInfo(indexSongListFirstVisible);
                    if (playerMode == (int)PlayerMode.SelectionMode && browseWhilePlaying)
                    {
                        setGridPlaybackView();
                        doAlbumSelectedAnimation();
                    }
                    isPlaying = false;
                    PlayerPlay();
                }
                else PlayerStop();
            }
        }

    private void myMediaPlayer_MediaOpened(object sender, EventArgs e)
        {
        }

    private void myMediaPlayer_Changed(object sender, EventArgs e)
        {
        }

    private void myMediaPlayer_MediaFailed(object sender, ExceptionEventArgs e)
        {
        }

    private void myMediaPlayer_BufferingEnded(object sender, EventArgs e)
        {
        }

    private void myMediaPlayer_BufferingStarted(object sender, EventArgs e)
        {
        }

    /// <summary>
    /// Escape closes the window, and the numeric keypad's minus and plus keys shrink or grow it by
    /// one step.
    /// </summary>
    private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
            if (e.Key == Key.Subtract) scaleWindow(1 / windowScaleFactor);
            if (e.Key == Key.Add) scaleWindow(windowScaleFactor);
        }

    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {   
                // The mode is read before any action runs, so a key that switches mode, such as
                // Alt+P, isn't handled again by the other block in the same key press.
                int playerAuswahlStatus = playerMode;
                if (e.Key == System.Windows.Input.Key.F1) StartHelpThread();
                if (e.Key == System.Windows.Input.Key.Help) StartHelpThread();
                System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("[A-Z]");

                if (playerAuswahlStatus == (int)PlayerMode.SelectionMode)
                {
                    // Keyboard.IsKeyDown reads the whole keyboard state, so several held keys can
                    // each trigger their action in one event.
                    if (Keyboard.IsKeyDown(Key.Home)) SelectionButtonFirst();
                    if (Keyboard.IsKeyDown(Key.End)) SelectionButtonLast();
                    if (Keyboard.IsKeyDown(Key.Left)) SelectionButtonPrevious();
                    if (Keyboard.IsKeyDown(Key.Right)) SelectionButtonNext();
                    if (Keyboard.IsKeyDown(Key.Prior)) SelectionButtonPreviousPage();
                    if (Keyboard.IsKeyDown(Key.Next)) SelectionButtonNextPage();
                    // Modifiers must equal Alt alone; Alt with Shift or Control doesn't match.
                    if (Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Alt)
                    {
                        if (Keyboard.IsKeyDown(Key.P))
                        {
                            // Alt+P selects the center album and starts its first song; Alt+S
                            // stops playback, then selects without playing.
                            CenterAlbumSelected();
                            PlayerPlay();
                        }
                        if (Keyboard.IsKeyDown(Key.S))
                        {
                            PlayerStop();
                            CenterAlbumSelected();
                        }
                        if (Keyboard.IsKeyDown(Key.R))
                        {
                            if (browseWhilePlaying)
                            {
                                setGridPlaybackView();
                                doAlbumSelectedAnimation();
                            }
                        }
                    }
                    if (Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
                    {
                        // Some letter key must be down, but the search itself uses the text of
                        // e.Key.
                        string key = getKeyPressed();
                        if (re.IsMatch(key))
                        {
                            int newIndex = searchArtistMedia(mediaSortCriteria, e.Key.ToString());
                            if (newIndex >= 0)
                            {
                                int direction = 1;
                                // Moving to a later album animates leftward with -1, as
                                // SelectionButtonNext does, and an earlier one rightward with 1.
                                // firstAlbumIndex is assigned first because setAlbumDisplay reads
                                // it.
                                if (firstAlbumIndex < newIndex) direction = -1;
                                firstAlbumIndex = newIndex; 
                                setAlbumDisplayIndex(newIndex, direction);
                            }
                        }
                    }
                }
                if (playerAuswahlStatus == (int)PlayerMode.PlayMode)
                {
                    // R goes back to the strip, stopping playback first unless browseWhilePlaying
                    // is set.
                    if (Keyboard.IsKeyDown(Key.R))
                    {
                        if (!browseWhilePlaying) PlayerStop();
                        PlayerReturnToSelection();
                    }
                    if (Keyboard.IsKeyDown(Key.P)) PlayerPlay();
                    if (Keyboard.IsKeyDown(Key.Play)) PlayerPlay();
                    if (Keyboard.IsKeyDown(Key.MediaPlayPause)) PlayerPlay();
                    if (Keyboard.IsKeyDown(Key.S)) PlayerStop();
                    if (Keyboard.IsKeyDown(Key.Left)) PlayerPlayPreviousSong();
                    if (Keyboard.IsKeyDown(Key.MediaPreviousTrack)) PlayerPlayPreviousSong();
                    if (Keyboard.IsKeyDown(Key.Right)) PlayerPlayNextSong();
                    if (Keyboard.IsKeyDown(Key.MediaNextTrack)) PlayerPlayNextSong();
                    if (Keyboard.IsKeyDown(Key.Up)) PlayerVolumeUp();
                    if (Keyboard.IsKeyDown(Key.VolumeUp)) PlayerVolumeUp();
                    if (Keyboard.IsKeyDown(Key.Down)) PlayerVolumeDown();
                    if (Keyboard.IsKeyDown(Key.VolumeDown)) PlayerVolumeDown();
                    if (Keyboard.IsKeyDown(Key.M)) setPlayerMuted();
                    if (Keyboard.IsKeyDown(Key.VolumeMute)) setPlayerMuted();
                    // Page Up and Page Down scroll the song rows by a full page.
                    if (Keyboard.IsKeyDown(Key.Prior)) scrollSongList(-MaxDisplaySongTitles);
                    if (Keyboard.IsKeyDown(Key.Next)) scrollSongList(MaxDisplaySongTitles);
                }
            }
            catch (System.Exception eR)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(eR.Message + "  - ZeroMediaSelection:ZeroMediaSelection_KeyDown");
            }
        }

    /// <summary>
    /// Returns the first held letter in A to Z order, or an empty string, which fails the caller's
    /// [A-Z] test.
    /// </summary>
    private string getKeyPressed()
        {
            string keyPressed = "";
            try
            {
                if (Keyboard.IsKeyDown(Key.A)) return "A";
                if (Keyboard.IsKeyDown(Key.B)) return "B";
                if (Keyboard.IsKeyDown(Key.C)) return "C";
                if (Keyboard.IsKeyDown(Key.D)) return "D";
                if (Keyboard.IsKeyDown(Key.E)) return "E";
                if (Keyboard.IsKeyDown(Key.F)) return "F";
                if (Keyboard.IsKeyDown(Key.G)) return "G";
                if (Keyboard.IsKeyDown(Key.H)) return "H";
                if (Keyboard.IsKeyDown(Key.I)) return "I";
                if (Keyboard.IsKeyDown(Key.J)) return "J";
                if (Keyboard.IsKeyDown(Key.K)) return "K";
                if (Keyboard.IsKeyDown(Key.L)) return "L";
                if (Keyboard.IsKeyDown(Key.M)) return "M";
                if (Keyboard.IsKeyDown(Key.N)) return "N";
                if (Keyboard.IsKeyDown(Key.O)) return "O";
                if (Keyboard.IsKeyDown(Key.P)) return "P";
                if (Keyboard.IsKeyDown(Key.Q)) return "Q";
                if (Keyboard.IsKeyDown(Key.R)) return "R";
                if (Keyboard.IsKeyDown(Key.S)) return "S";
                if (Keyboard.IsKeyDown(Key.T)) return "T";
                if (Keyboard.IsKeyDown(Key.U)) return "U";
                if (Keyboard.IsKeyDown(Key.V)) return "V";
                if (Keyboard.IsKeyDown(Key.W)) return "W";
                if (Keyboard.IsKeyDown(Key.X)) return "X";
                if (Keyboard.IsKeyDown(Key.Y)) return "Y";
                if (Keyboard.IsKeyDown(Key.Z)) return "Z";
            }
            catch (System.Exception e)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + "  - ZeroMediaSelection:getKeyPressed");
            }
            return keyPressed;
        }

    private void albumFlowControl_CenterAlbumClicked()
        {
            // Only in selection mode: a click on the center cover stops any playback and shows the
            // album's songs without starting them.
            if (playerMode == (int)PlayerMode.SelectionMode)
            {
                PlayerStop();
                CenterAlbumSelected();
            }
        }

    private void albumFlowControl_SideAlbumClicked(int album)
        {
            // Slots are 0 to 10 around center 5, so slot 8 gives 3 steps right and slot 2 gives 3
            // steps left.
            int direction = album - STEPSTOCENTERALBUM;
            SelectionClickAlbum(direction);
        }

    private void btnRetutnToPlayBack_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (browseWhilePlaying)
            {
                setGridPlaybackView();
                doAlbumSelectedAnimation();
            }
        }

    private void btnRetutnToSelection_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!browseWhilePlaying)
            {
                PlayerStop();
            }
            PlayerReturnToSelection();
        }

    private void SelectionButtonFirst()
        {
            if (firstAlbumIndex > 0)
            {
                firstAlbumIndex = 0;
                setAlbumDisplayIndex(firstAlbumIndex, 1);
            }
        }

    private void SelectionButtonLast()
        {
            // With 30 albums, the first index becomes 19, showing albums 19 to 29 with 24
            // centered.
            if (lastAlbumIndex < maxAlbumCount - 1) 
            {
                firstAlbumIndex = maxAlbumCount - MAXALBUMDISPLAYCOUNT;
                setAlbumDisplayIndex(firstAlbumIndex, -1);
            }
        }

    /// <summary>
    /// Repeats single Next or Previous steps, each rebuilding the strip and restarting its
    /// animation. The UI thread sleeps 80 ms first.
    /// </summary>
    private void SelectionClickAlbum(int offset)
        {
            int direction = Math.Abs(offset);
            Thread.Sleep(80);
            if (offset > 0)
            {
                for (int j = 0; j < direction; j++)
                {
                    SelectionButtonNext();
                }
            }
            if (offset < 0)
            {
                for (int j = 0; j < direction; j++)
                {
                    SelectionButtonPrevious();
                }
            }
        }

    private void SelectionButtonNext()
        {
            // Stops when the last shown album is the last in the list: with 30 albums,
            // lastAlbumIndex 29 is above 28.
            if (lastAlbumIndex > maxAlbumCount - 2)return;
            firstAlbumIndex ++;
            setAlbumDisplayIndex(firstAlbumIndex, -1);
        }

    private void SelectionButtonPrevious()
        {
            if (firstAlbumIndex > 0)
            {
                firstAlbumIndex--;
                setAlbumDisplayIndex(firstAlbumIndex, 1);
            }
        }

    private void SelectionButtonPreviousPage()
        {
            if (firstAlbumIndex > 0)
            {
                // Moves back eight albums rather than a full strip, clamped at 0.
                firstAlbumIndex -= 8;
                if (firstAlbumIndex < 0)firstAlbumIndex = 0;
                setAlbumDisplayIndex(firstAlbumIndex, 1);
            }
        }

    private void SelectionButtonNextPage()
        {
            if (lastAlbumIndex > maxAlbumCount - 2)return;
            // Moves forward eight albums or jumps to the last page. With 30 albums and first index
            // 10, 10 + 8 + 11 is 29, not above 29, so the first index becomes 18; from 18 the sum
            // is 37, so it becomes 19.
            int tmpIndex = firstAlbumIndex + 8 + MAXALBUMDISPLAYCOUNT;
            if (tmpIndex > maxAlbumCount-1) 
            {
                firstAlbumIndex = maxAlbumCount - MAXALBUMDISPLAYCOUNT; 
            }
            else 
            {
                firstAlbumIndex += 8;
            }
            setAlbumDisplayIndex(firstAlbumIndex, -1);
        }

    /// <summary>
    /// Rebuilds the strip from firstAlbumIndex, so callers assign that field before calling. The
    /// direction chooses the flow animation's preset positions, positive for moving right.
    /// Exceptions are swallowed.
    /// </summary>
    private void setAlbumDisplayIndex(int index, int moveDirection)
        {
            try
            {
                setAlbumDisplay();
                albumFlowControl.InitilizeAnimationAlbumFlowParameters();
                albumFlowControl.MoveAlbumFlowDirection = moveDirection;
                if (moveDirection > 0) albumFlowControl.PresetAlbumFlowPositionsMoveRight();
                else albumFlowControl.PresetAlbumFlowPositionsMoveLeft();
                albumFlowControl.EndAlbumFlowAnimation = false;
            }
            catch (System.Exception e)
            {
            }
        }

    private void btnSelectionNavigatorFirstAlbum_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SelectionButtonFirst();
        }

    private void btnSelectionNavigatorPreviousPageAlbum_Click(object sender, RoutedEventArgs e)
        {
            SelectionButtonPreviousPage();
        }

    private void btnSelectionNavigatorPreviousAlbum_Click(object sender, RoutedEventArgs e)
        {
            SelectionButtonPrevious();
        }

    private void btnSelectionNavigatorNextAlbum_Click(object sender, RoutedEventArgs e)
        {
            SelectionButtonNext();
        }

    private void btnSelectionNavigatorNextPageAlbum_Click(object sender, RoutedEventArgs e)
        {
            SelectionButtonNextPage();
        }

    private void btnSelectionNavigatorLastAlbum_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SelectionButtonLast();
        }

    /// <summary>
    /// Applies saved settings only when they could be read; otherwise the window opens centered on
    /// screen. Scaling runs before the position is set, so checkDesktopPosition checks the scaled
    /// size at the saved place.
    /// </summary>
    private bool setCopilotSettings()
        {
            bool settingsOk=false;
            try
            {
                Copilot.CopilotSettingsWpf settings = new Copilot.CopilotSettingsWpf();
                settingsOk = settings.RetrieveSettings();

                if (settingsOk)
                {
                    Topmost = settings.IsAlwaysOnTop;
                    ctxMenuTopMost.IsChecked = settings.IsAlwaysOnTop;

                    continuePlayDuringSelection = settings.ContinuePlayDuringSelection;
                    ctxMenuContinues.IsChecked = settings.ContinuePlayDuringSelection;

                    showHelpAtStart = settings.ShowHelpAtStart;
                    ctxMenuShowHelpAtStart.IsChecked = settings.ShowHelpAtStart;

                    mediaSortCriteria = settings.AlbumSelectionCriteria;
                    // Checking a radio button raises its Checked handler, which sets
                    // mediaSortCriteria again and returns early while albumList is still null.
                    setMediaSortCriteriaContextMenu(mediaSortCriteria);

                    copilotDesktopLocationLeft = settings.CopilotDesktopLocationLeft;
                    copilotDesktopLocationTop = settings.CopilotDesktopLocationTop;
                    copilotScaleFactor = settings.ScaleFactor;
                    scaleWindow(copilotScaleFactor);

                    copilotOpacity = settings.Opacity;
                    Opacity = copilotOpacity;

                    Left = copilotDesktopLocationLeft;
                    Top = copilotDesktopLocationTop;
                    checkDesktopPosition();

                    // Help opens at startup only from here, so only when settings were read.
                    if (showHelpAtStart) StartHelpThread();
                }
                else
                {
                    ctxMenuTopMost.IsChecked = false;
                    WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }

            }
            catch (System.Exception e)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + "  - ZeroMusicPlayer:setWidgetSettings");
            }

            return settingsOk;

        }

    /// <summary>
    /// An unknown criterion falls back to artist-year-album, resetting the field as well as the
    /// menu.
    /// </summary>
    private void setMediaSortCriteriaContextMenu(string sortCriteria)
        {
            try
            {
                switch (sortCriteria)
                {
                    case "artistYearAlbumList":
                        rbArtistYearAlbum.IsChecked = true;
                        break;
                    case "artistAlbumList":
                        rbArtistAlbum.IsChecked = true;
                        break;
                    case "albumList":
                        rbAlbum.IsChecked = true;
                        break;
                    default:
                        mediaSortCriteria = "artistYearAlbumList";
                        rbArtistYearAlbum.IsChecked = true;
                        break;
                }
            }
            catch (Exception e)
            {
                    AppLog log = new AppLog();
                    log.writeToErrorLog(e.Message + " - ZeroMusicPlayer:setMediaSortCriteriaContextMenu");
            }
        }

    /// <summary>
    /// Keeps the window inside the primary working area's width and height with a 10-pixel margin,
    /// and each test uses the position read at entry. A 400-pixel-wide window at left 1000 on a
    /// 1280-pixel area moves to 1280 - 410 = 870; a negative left becomes 10.
    /// </summary>
    private void checkDesktopPosition()
        {
            try
            {
                double windowWidth = Width;
                double windowHeight = Height;
                double locLeft=Left;
                double locTop=Top;

                if ((locLeft + windowWidth) > maxScreenWidth) 
                {
                    copilotDesktopLocationLeft = maxScreenWidth - (windowWidth + 10);
                    Left = copilotDesktopLocationLeft;
                 }
                if ((locTop + windowHeight) > maxScreenHeight) 
                {
                    copilotDesktopLocationTop = maxScreenHeight - (windowHeight + 10);
                    Top = copilotDesktopLocationTop;
                }
                if (locLeft < 0) 
                {
                    copilotDesktopLocationLeft = 10;
                    Left = copilotDesktopLocationLeft;
                }
                if (locTop < 0) 
                {
                    copilotDesktopLocationTop = 10;
                    Top = copilotDesktopLocationTop;
                }
            }
            catch (Exception e)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + " - ZeroMusicPlayer:CheckDesktopPosition");
            }
        }

    /// <summary>
    /// Stores the current position, the running scale rounded to three places (1.2100000000000002
    /// is saved as 1.21), the sort criterion and the menu states.
    /// </summary>
    private void saveCopilotSettings()
        {
            try
            {
                Copilot.CopilotSettingsWpf settings = new Copilot.CopilotSettingsWpf();
                settings.CopilotExecutable="ZeroMusicPlayer.exe";
                settings.CopilotProcessName="ZeroMusicPlayer";

                settings.Opacity=Math.Round(copilotOpacity,3);
                settings.ScaleFactor = Math.Round(currentCopilotScaleFactor, 3);

                settings.CopilotDesktopLocationLeft=Left;
                settings.CopilotDesktopLocationTop=Top;

                settings.AlbumSelectionCriteria = mediaSortCriteria;
                settings.ContinuePlayDuringSelection = ctxMenuContinues.IsChecked;
                settings.IsAlwaysOnTop = Topmost;
                settings.ShowHelpAtStart = showHelpAtStart;

                settings.IsHidden = false;
                settings.IsDocked= false;
                settings.DockingImage = "smallZeroMusicPlayer.png";
                settings.SaveSettings();
            }
            catch (Exception e )
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(e.Message + "  - ZeroMusicPlayer:saveSettings");
            }
        }

    private void btnScrollPreviousPageSong_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            int steps =-MaxDisplaySongTitles;
            scrollSongList(steps);
        }

    private void btnScrollPreviousSong_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            int steps = -1;
            scrollSongList(steps);
        }

    private void btnScrollNextSong_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            int steps =1;
            scrollSongList(steps);
        }

    /// <summary>
    /// Clamps the new start only at 0. setSelectedAlbumSongInfo applies the upper limit, and then
    /// the highlight is recomputed for the new page.
    /// </summary>
    private void scrollSongList(int steps)
        {
            int pos = indexSongListFirstVisible + steps;
            if (pos < 0 ) pos = 0;
            setSelectedAlbumSongInfo(pos);
            setSongHighlight();
        }

    private void btnScrollNextPageSong_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            int steps = MaxDisplaySongTitles;
            scrollSongList(steps);
        }

    private void btnReduceOpacity_Click(object sender, RoutedEventArgs e)
    {
        // Each click keeps 90 percent of the opacity, with no lower limit: 1.0, 0.9, 0.81.
        Opacity  *= 0.9;
        copilotOpacity = Opacity;
    }

    private void btnIncreaseOpacity_Click(object sender, RoutedEventArgs e)
    {
        // Raises opacity by 10 percent, capped at 1: 0.81 becomes 0.891.
        double opacity = Opacity * 1.1;
        if (opacity >= 1.0) opacity = 1.0;
        Opacity = opacity;
        copilotOpacity = Opacity;
    }

    private void ctxMenuNormalOpacity_Click(object sender, RoutedEventArgs e)
    {
        Opacity = 1.0;
        copilotOpacity = 1.0;
    }

    private void ctxMenuNormalSize_Click(object sender, RoutedEventArgs e)
    {
        resetWindowSize();
    }

    /// <summary>
    /// Returns to the XAML size, sets the running scale back to 1, then keeps the window on screen.
    /// </summary>
    private void resetWindowSize()
    {
        WindowState=System.Windows.WindowState.Normal;
        Width = initWindowWidth;
        Height = initWindowHeight;
        currentCopilotScaleFactor = 1.0;
        checkDesktopPosition();
    }

    private void btnReduceSize_Click(object sender, RoutedEventArgs e)
    {
        scaleWindow(1 / windowScaleFactor);
    }

    private void btnIncreaseSize_Click(object sender, RoutedEventArgs e)
    {
        scaleWindow(windowScaleFactor);
    }

    private void ctxMenuHelp_Click(object sender, RoutedEventArgs e)
    {
        StartHelpThread();
    }

    private void ctxMenuAbout_Click(object sender, RoutedEventArgs e)
    {
        About about = new About();
        about.ShowDialog();
    }

    private void ctxMenuNewLicense_Click(object sender, RoutedEventArgs e)
    {
        saveNewLicense();
    }

    private void ctxMenuPurchaseOrderKey_Click(object sender, RoutedEventArgs e)
    {
        copyPurchaseOrderKeyToClipboard();
    }

    /// <summary>
    /// Puts the encoded key on the clipboard, or shows a warning when the key comes back empty.
    /// </summary>
    private void copyPurchaseOrderKeyToClipboard()
    {
        try
        {
            Copilot.License license = new Copilot.License();
            string strKey = license.EncodePurchaseOrderKey();
            if (strKey.Length > 0)
            {
                Clipboard.SetText(strKey);
            }
            else
            {
                MessageBox.Show("The purchase order key could not be generated!", "Error - Purchase Order Key", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        catch (Exception e)
        {
            AppLog log = new AppLog();
            log.writeToErrorLog(e.Message + "  - ZeroMusicPlayer:copyPurchaseOrderKeyToClipboard");
        }
    }

    private void ctxMenuContinues_Checked(object sender, System.Windows.RoutedEventArgs e)
    {
        // browseWhilePlaying picks this up at the next PlayerPlay.
        continuePlayDuringSelection = true;
    }

    private void ctxMenuContinues_Unchecked(object sender, System.Windows.RoutedEventArgs e)
    {
        continuePlayDuringSelection = false;
    }

    private void ctxMenuTopMost_Checked(object sender, System.Windows.RoutedEventArgs e)
    {
        this.Topmost = true;
    }

    private void ctxMenuTopMost_Unchecked(object sender, System.Windows.RoutedEventArgs e)
    {
        this.Topmost = false;
    }

    private void rbArtistAlbum_Checked(object sender, RoutedEventArgs e)
    {
        // Switching the sort rebuilds the strip at the current firstAlbumIndex in the new list;
        // maxAlbumCount is left unchanged.
        mediaSortCriteria = "artistAlbumList";
        if (albumList == null) return;
        setAlbumDisplay();
    }

    private void rbArtistYearAlbum_Checked(object sender, RoutedEventArgs e)
    {
        mediaSortCriteria = "artistYearAlbumList";
        if (albumList == null) return;
        setAlbumDisplay();

    }

    private void rbAlbum_Checked(object sender, RoutedEventArgs e)
    {
        mediaSortCriteria = "albumList";
        if (albumList == null) return;
        setAlbumDisplay();
    }

    private void ctxMenuShowHelpAtStart_Click(object sender, RoutedEventArgs e)
    {
        // Saved on close and read at the next startup.
        showHelpAtStart=(bool)ctxMenuShowHelpAtStart.IsChecked;
    }
        
	}
}
