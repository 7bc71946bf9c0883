/*
 * Lists the device library's songs and playlists in two list boxes and starts playback from
 * whichever the user picks. The constructor wires the selection handlers, then fills both lists
 * once from a new MediaLibrary. A selection hands the matching collection to MediaPlayer.Play and
 * navigates back to the previous page.
 */
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.Media;

namespace MusicPlayer
{
    /// <summary>
    /// プレイリスト画面
    /// </summary>
    public partial class PlayListPage : PhoneApplicationPage
    {
        /// <summary>
        /// Kept so a list box index can be mapped back to the library object it was built from.
        /// </summary>
        private SongCollection _mySongList;       // 曲一覧
        private PlaylistCollection _myPlayList;   // プレイリスト一覧

        public PlayListPage()
        {
            InitializeComponent();

            // リストのセレクション変更イベントハンドラの登録
            SongListBox.SelectionChanged += SongListBoxSelectionChanged;
            PlayListBox.SelectionChanged += PlayListBoxSelectionChanged;

            // 画面初期化
            PlayListPageUpdate();
        }
        
        /// <summary>
        /// プレイリスト画面初期化
        /// </summary>
        private void PlayListPageUpdate()
        {
            var mediaLibrary = new MediaLibrary();
            _myPlayList = mediaLibrary.Playlists;
            _mySongList = mediaLibrary.Songs;

            // Cleared before filling so item positions line up with collection indexes from zero.
            SongListBox.Items.Clear();
            PlayListBox.Items.Clear();

            // Items are added in enumeration order, so SongListBox index n is _mySongList[n].
            foreach (var song in _mySongList)
            {
                // 文字サイズを可変にする
                var item = new ListBoxItem { Content = song.Name, FontSize = 32 };
                SongListBox.Items.Add(item);
            }

            // Each label reads "Name(Count)", e.g. a playlist "Drive" holding 12 songs shows
            // "Drive(12)".
            foreach (var play in _myPlayList)
            {
                // 文字サイズを可変にする
                var item = new ListBoxItem { Content = string.Format("{0}({1})", play.Name, play.Songs.Count), FontSize = 32 };
                PlayListBox.Items.Add(item);
            }
        }

        /// <summary>
        /// 曲目選択時
        /// </summary>
        /// <param name="sender">イベントセンダ</param>
        /// <param name="e">イベント引数</param>
        private void SongListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes that add nothing, such as a cleared selection, are ignored.
            if (e.AddedItems.Count <= 0)
            {
                return;
            }

            // Queues the whole library starting at the chosen song, so next and previous then move
            // through all songs.
            MediaPlayer.Play(_mySongList, SongListBox.SelectedIndex);

            NavigationService.GoBack();
        }

        /// <summary>
        /// プレイリスト選択時
        /// </summary>
        /// <param name="sender">イベントセンダ</param>
        /// <param name="e">イベント引数</param>
        private void PlayListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count <= 0)
            {
                return;
            }

            // Plays only the chosen playlist's songs, starting from its first.
            MediaPlayer.Play(_myPlayList[PlayListBox.SelectedIndex].Songs);

            NavigationService.GoBack();
        }
    }
}
