/*
 * Page whose code only loads its XAML; it has no behaviour of its own here.
 */
using System.Windows.Controls;
using Microsoft.Phone.Controls;

    namespace MusicPlayer
    {
        public partial class PanoramaPlayPage : PhoneApplicationPage
        {
            public PanoramaPlayPage()
            {
                InitializeComponent();
            }
        }
    }
