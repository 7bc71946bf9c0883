/*
 * Sets up the application object for a Windows Phone app. The constructor registers a global
 * unhandled-exception handler, loads the XAML, then builds the root PhoneApplicationFrame. The
 * frame is not shown at once: its first Navigated event makes it the RootVisual and then unhooks
 * itself, so the UI appears only after the first page has loaded. While a debugger is attached,
 * idle detection is turned off, and navigation failures and unhandled exceptions break into the
 * debugger.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace MusicPlayer
{
    /// <summary>
    /// 音楽プレイヤー
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// アクティブなルート フレームを取得します。
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

        #region ライフタイムアプリケーション管理

        /// <summary>
        /// アプリケーション オブジェクトを初期化します。
        /// </summary>
        public App()
        {
            // 未処理例外のグローバルハンドラ。
            UnhandledException += Application_UnhandledException;

            // 標準のXamlの初期化
            InitializeComponent();

            // Phone固有の初期化
            InitializePhoneApplication();

            // Only under a debugger, so the phone does not lock the screen in the middle of a
            // debugging session; runs without a debugger leave the mode unchanged.
            if (Debugger.IsAttached)
            {
                // アイドル検出を無効にする
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        // アプリケーションの起動時に実行するコード
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // このコードは、アプリケーションがアクティブになる（前面に来る）後に実行される
        // このイベントはアプリケーションの初回起動時には発生しない
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        // このコードは、アプリケーションが非アクティブ（バックグラウンド）になる後に実行される
        // このイベントはアプリケーションの終了時には発生しない
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // このコードは、アプリケーションが終了するときに実行される
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // ナビゲーションが失敗したときに実行するコード
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Without a debugger this handler does nothing further with the failure.
            if (Debugger.IsAttached)
            {
                // ナビゲーションが失敗したため、デバッガで中断
                Debugger.Break();
            }
        }
        
        /// <summary>
        /// 未処理の例外が発生したときに実行するコード
        /// </summary>
        /// <param name="sender">イベントセンダ</param>
        /// <param name="e">イベント引数</param>
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // The only action taken is the break under a debugger; the exception is not otherwise
            // handled here.
            if (Debugger.IsAttached)
            {
                // 未処理の例外が発生したため、デバッガで中断
                Debugger.Break();
            }
        }

        #endregion

        #region Phoneアプリケーションの初期化

        // Trueの場合、RootVisualはPhoneApplicationFrameを設定している
        private bool phoneApplicationInitialized = false;

        // アプリケーションのフレームを初期化する
        private void InitializePhoneApplication()
        {
            // Guard so a second call cannot create another frame or attach a second set of
            // handlers.
            if (phoneApplicationInitialized)
            {
                return;
            }

            // The frame is created but not yet displayed; RootVisual is assigned later, by
            // CompleteInitializePhoneApplication.
            RootFrame = new PhoneApplicationFrame();
            // Fires on the first completed navigation, and that handler removes itself, so it runs
            // exactly once.
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            // Routes failed navigations to the debugger-break handler above.
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // 二重に初期化しないようにする
            phoneApplicationInitialized = true;
        }

        // アプリケーションの初期化を完了する
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // ルートビジュアルを設定してアプリケーションを表示する
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // 初期化ハンドラを削除
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
