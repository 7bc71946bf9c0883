/*
 * Drives a music player screen on top of the static XNA MediaPlayer. A 50 ms DispatcherTimer pumps
 * FrameworkDispatcher.Update. While music plays, the same timer moves the position slider and
 * elapsed-time text, and every 60 playing ticks it alternates the artist and album labels. The
 * buttons call MediaPlayer directly, and the page reacts through ActiveSongChanged and
 * MediaStateChanged, hooked in Loaded, which refresh the song details and the Play/Pause label.
 * Loaded also fetches the library song collection that the Play button plays when nothing is
 * paused or playing, and the song list button opens PlayListPage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace MusicPlayer
{
    public partial class MainPage : PhoneApplicationPage
    {
        // 各ボタンのON/OFF状態
        private const double ToggleEnable = 1.0;     // ボタンの表示状態：オン
        /// <summary>
        /// Opacity for Repeat and Random when their mode is off; 1.0 marks it on, so the button's
        /// dimness is the only state indicator.
        /// </summary>
        private const double ToggleDisenable = 0.5;  // ボタンの表示状態：オフ

        // 画面表示変更間隔
        private const int TimChangeInterval = 60;

        // ゲームタイマー更新間隔
        private const int TimUpdateInterval = 50;

        // ボタンのテキスト
        private const string ButtonPlay = "Play";
        /// <summary>
        /// The Play button shows this text while playing, since pressing it then pauses.
        /// </summary>
        private const string ButtonPause = "Pause";

        // 未設定文字
        private const string NoSongTitle = "曲名なし";
        /// <summary>
        /// Placeholders used whenever the active song reports an empty or null name.
        /// </summary>
        private const string NoArtistName = "アーティスト名なし";
        private const string NoAlbumTitle = "アルバム名なし"; 
        
        /// <summary>
        /// Filled in MainPageLoaded from MediaLibrary.Songs and handed whole to MediaPlayer.Play by
        /// the Play button.
        /// </summary>
        private SongCollection _mySongCollection;   // 曲一覧

        // 画面の歌詞・アーティスト名などの表示間隔
        private int _timChange;

        // ゲームタイマー
        private DispatcherTimer xnaDispatchTimer;

        // Constructor
        public MainPage()
        {
            InitializeComponent();
            // Both labels start blank. Whether ArtistName is empty is what the timer's swap uses
            // to decide which label to show next.
            ArtistName.Text = "";
            AlbumTitle.Text = "";

            // ゲームタイマー生成
            xnaDispatchTimer = new DispatcherTimer();
            // With 50 ms ticks and a countdown of 60, the artist/album labels swap about every
            // 3000 ms of playback.
            xnaDispatchTimer.Interval = TimeSpan.FromMilliseconds(TimUpdateInterval);
            // Counts down once per playing tick; reset to 60 after each swap.
            _timChange = TimChangeInterval;

            // ゲームタイマー更新時の処理
            xnaDispatchTimer.Tick += (send, args) =>
                                        {
                                            // xna処理
                                            try
                                            {
                                                // XNA's MediaPlayer needs FrameworkDispatcher.Update
                                                // called regularly from a Silverlight app. It runs
                                                // on every tick, before the playing check, so it
                                                // keeps going while paused or stopped.
                                                FrameworkDispatcher.Update();

                                                // 再生中のみ
                                                if (MediaPlayer.State != MediaState.Playing)
                                                {
                                                    // This return also skips the countdown below, so the
                                                    // label swap halts with playback. The following
                                                    // Maximum > 0 check skips the slider until a song's
                                                    // duration has been loaded.
                                                    return;
                                                }

                                                // 曲が再生中の場合は最長時間が入ってくる
                                                if (SongTime.Maximum > 0)
                                                {
                                                    // 再生位置の変更
                                                    SongTime.Value = MediaPlayer.PlayPosition.TotalSeconds;                                                    
                                                    
                                                    // 再生時間
                                                    PlayNowTime.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", MediaPlayer.PlayPosition.Hours, MediaPlayer.PlayPosition.Minutes, MediaPlayer.PlayPosition.Seconds);
                                                }

                                                // 歌手名とアルバム名の表記を入れ替え
                                                if ((_timChange = _timChange -1) <= 0)
                                                {
                                                    // A non-empty ArtistName means the artist is on
                                                    // screen, so switch to the album; otherwise switch
                                                    // to the artist. If reading the active song throws,
                                                    // the catch below drops it and the reset at the end
                                                    // is skipped, so the counter stays at or below zero
                                                    // and the swap is retried on the next tick.
                                                    if (!string.IsNullOrEmpty(ArtistName.Text))
                                                    {
                                                        // Cleared before the album is read, so after a
                                                        // failed read the next retry takes the other branch.
                                                        ArtistName.Text = "";
                                                        AlbumTitle.Text = !string.IsNullOrEmpty(MediaPlayer.Queue.ActiveSong.Album.Name) ? MediaPlayer.Queue.ActiveSong.Album.Name : NoAlbumTitle;
                                                    }
                                                    else
                                                    {
                                                        AlbumTitle.Text = "";
                                                        ArtistName.Text = !string.IsNullOrEmpty(MediaPlayer.Queue.ActiveSong.Artist.Name) ? MediaPlayer.Queue.ActiveSong.Artist.Name : NoArtistName;
                                                    }
                                                    // Restart the 60-tick countdown only after a swap
                                                    // has finished without an exception.
                                                    _timChange = TimChangeInterval;
                                                }

                                            }
                                            catch (Exception)
                                            {
                                            }
                                        };

            // Ticks begin as soon as the page is built, before Loaded has fetched any song
            // details.
            xnaDispatchTimer.Start();

            // イベント処理
            this.Loaded += MainPageLoaded;

            // プレイボタン
            PlayButton.Click += (send, args) => 
                                    {
                                        // Three-way toggle: Paused resumes, Playing pauses,
                                        // anything else plays the library collection from its
                                        // start. The button label is not set here; it follows
                                        // through MediaStateChanged and UpdatePlayState.
                                        switch (MediaPlayer.State)
                                        {
                                            case MediaState.Paused:
                                                MediaPlayer.Resume();
                                                break;
                                            case MediaState.Playing:
                                                MediaPlayer.Pause();
                                                break;
                                            case MediaState.Stopped:
                                            default:
                                                // The default arm also sends any state not listed
                                                // above to a fresh Play of the whole collection.
                                                MediaPlayer.Play(_mySongCollection);
                                                break;
                                        }
                                    };

            NextButton.Click += (send, args) => 
                                    {
                                        // Acts on the player's current queue; the song details
                                        // refresh through ActiveSongChanged, not here.
                                        MediaPlayer.MoveNext();
                                    };

            PrevButton.Click += (send, args) => 
                                    {
                                        MediaPlayer.MovePrevious();
                                    };

            RepeatButton.Click += (send, args) => 
                                    {
                                        // Flips the player-wide flag, then dims or brightens the
                                        // button to match the new value.
                                        MediaPlayer.IsRepeating = !MediaPlayer.IsRepeating;
                                        RepeatButton.Opacity = MediaPlayer.IsRepeating ? ToggleEnable : ToggleDisenable;
                                    };

            RandomButton.Click += (send, args) => 
                                    {
                                        // Same pattern as repeat: toggle the shuffle flag on
                                        // MediaPlayer and mirror it in the opacity.
                                        MediaPlayer.IsShuffled = !MediaPlayer.IsShuffled;
                                        RandomButton.Opacity = MediaPlayer.IsShuffled ? ToggleEnable : ToggleDisenable;
                                    };

            TweetButton.Click += (send, args) => 
                                    {
                                        // Only a playing song can be shared. The status takes the
                                        // form "[Now Playing]Title - Artist", using the raw names
                                        // without the placeholders.
                                        if (MediaPlayer.State != MediaState.Playing)
                                        {
                                            // 再生中でない
                                            MessageBox.Show("再生中でないとツイートできません。", "ツイートエラー", MessageBoxButton.OK);
                                        }
                                        else
                                        {
                                            // ツイートできる
                                            var shareStatus = new ShareStatusTask
                                                                  {
                                                                      Status = string.Format("[Now Playing]{0} - {1}", MediaPlayer.Queue.ActiveSong.Name, MediaPlayer.Queue.ActiveSong.Artist.Name)
                                                                  };
                                            // Opens the platform's share UI; this page gets
                                            // nothing back from it.
                                            shareStatus.Show();
                                        }
                                    };
        }

        #region イベント処理

        /// <summary>
        /// ソングリストボタン
        /// </summary>
        /// <param name="sender">イベントセンダ</param>
        /// <param name="e">イベント引数</param>
        private void PlayList_Click(object sender, EventArgs e)
        {
            // A pick on PlayListPage calls GoBack, which returns here and raises Loaded again.
            NavigationService.Navigate(new Uri("/PlayListPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// 画面表示
        /// </summary>
        /// <param name="sender">イベントセンダ</param>
        /// <param name="e">イベント引数</param>
        private void MainPageLoaded(object sender, RoutedEventArgs e)
        {
            // The library is loaded when nothing is playing, and also when it was never loaded
            // (the page opened while other music played), so the Play button's Stopped case
            // always has a collection to play.
            if (MediaPlayer.State != MediaState.Playing || _mySongCollection == null)
            {
                // A new MediaLibrary on each qualifying Loaded, so the collection reflects the
                // library at that moment.
                var mediaLibrary = new MediaLibrary();
                _mySongCollection = mediaLibrary.Songs;
            }

            // 再生曲が変更した時に呼ばれる（Loaded は戻るたびに呼ばれるため二重登録しない）
            MediaPlayer.ActiveSongChanged -= MediaPlayerActiveSongChanged;
            MediaPlayer.ActiveSongChanged += MediaPlayerActiveSongChanged;

            // MediaState変更時に呼ばれる
            MediaPlayer.MediaStateChanged -= MediaPlayerMediaStateChanged;
            MediaPlayer.MediaStateChanged += MediaPlayerMediaStateChanged;

            // ボタンの状態
            RandomButton.Opacity = MediaPlayer.IsShuffled ? ToggleEnable : ToggleDisenable;
            // These flags live on the static MediaPlayer rather than on the page, so they are read
            // back on every Loaded to set the opacities.
            RepeatButton.Opacity = MediaPlayer.IsRepeating ? ToggleEnable : ToggleDisenable;
            
            // 再生曲情報の更新
            UpdateCurrentSongInformation();

            // ボタンの状態など
            UpdatePlayState();
        }

        /// <summary>
        /// 再生曲が変更した時に呼ばれる
        /// </summary>
        /// <param name="sender">イベントセンダ</param>
        /// <param name="e">イベント引数</param>
        private void MediaPlayerActiveSongChanged(object sender, EventArgs e)
        {
            // 再生曲情報の更新
            UpdateCurrentSongInformation();
        }

        /// <summary>
        /// 再生曲情報の更新
        /// </summary>
        private void UpdateCurrentSongInformation()
        {
            // 曲情報取得
            try
            {
                // 曲情報が無い場合取得できない
                if (MediaPlayer.Queue.ActiveSong != null)
                {
                    // 問題が無いか確認する。再生情報が正しく取得できないタイミングがあるため確認
                    AlbumTitle.Text = !string.IsNullOrEmpty(MediaPlayer.Queue.ActiveSong.Album.Name) ? MediaPlayer.Queue.ActiveSong.Album.Name : NoAlbumTitle;
                    // The album is shown first with the artist blank; the timer's next swap brings
                    // the artist in.
                    ArtistName.Text = "";
                    // If any read in this block throws (see the timing note above), the catch
                    // drops it, and the fields already set keep their new values.
                    SongTitle.Text = !string.IsNullOrEmpty(MediaPlayer.Queue.ActiveSong.Name) ? MediaPlayer.Queue.ActiveSong.Name : NoSongTitle;
                    // Duration in seconds, e.g. a 3:30 song gives 210. A positive Maximum is what
                    // lets the timer start moving the slider.
                    SongTime.Maximum = MediaPlayer.Queue.ActiveSong.Duration.TotalSeconds;
                    // Elapsed time is shown as D2 fields of Hours, Minutes and Seconds, e.g. 1 h 2
                    // min 5 s becomes "01:02:05".
                    SongTime.Value = MediaPlayer.PlayPosition.TotalSeconds;

                    // 合計再生時間
                    PlayTotalTime.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", MediaPlayer.Queue.ActiveSong.Duration.Hours, MediaPlayer.Queue.ActiveSong.Duration.Minutes, MediaPlayer.Queue.ActiveSong.Duration.Seconds);

                    // 再生時間
                    PlayNowTime.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", MediaPlayer.PlayPosition.Hours, MediaPlayer.PlayPosition.Minutes, MediaPlayer.PlayPosition.Seconds);

                    // アルバム画像（画像が無い曲は空の画像にする。ストリームは読み込み後に閉じる）
                    var ai = new System.Windows.Media.Imaging.BitmapImage();
                    using (var albumArt = MediaPlayer.Queue.ActiveSong.Album.GetAlbumArt())
                    {
                        if (albumArt != null)
                        {
                            ai.SetSource(albumArt);
                        }
                    }
                    AlbumCoverImage.Source = ai;
                }
            }
            catch (Exception)
            {
                // 何もしない
            }
        }

        /// <summary>
        /// MediaState変更時に呼ばれる
        /// </summary>
        /// <param name="sender">イベントセンダ</param>
        /// <param name="e">イベント引数</param>
        private void MediaPlayerMediaStateChanged(object sender, EventArgs e)
        {
            // ボタンの状態など
            UpdatePlayState();
        }

        /// <summary>
        /// ボタンの状態
        /// </summary>
        private void UpdatePlayState()
        {
            // Pause is offered while playing, and Play when stopped or paused; any other state
            // leaves the label as it was.
            switch (MediaPlayer.State)
            {
                // 再生時
                case MediaState.Playing:
                    PlayButton.Content = ButtonPause;
                    break;

                // 停止時
                case MediaState.Stopped:
                    PlayButton.Content = ButtonPlay;
                    break;

                //一時停止中
                case MediaState.Paused:
                    PlayButton.Content = ButtonPlay;
                    break;
            }
        }

        #endregion
    }
}
