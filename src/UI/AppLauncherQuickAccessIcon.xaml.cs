/*
 * Creates the icon's view model, then loads the "welvoDexLogo" bitmap from the resources and
 * re-encodes it as PNG into a memory stream. It then sets that stream as the WPF image source for
 * LogoImage.
 */
using AppLauncherHubModule.Properties;
using AppLauncherHubModule.ViewModels;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace AppLauncherHubModule.UI
{
	/// <summary>
	/// Interaction logic for AppLauncherQuickAccessIcon.xaml
	/// </summary>
	public partial class AppLauncherQuickAccessIcon : UserControl
	{
		public AppLauncherQuickAccessIcon()
		{
			InitializeComponent();
			this.DataContext = new AppLauncherQuickAccessIconViewModel();

			System.Drawing.Bitmap bitmap = new System.Resources.ResourceManager(typeof(Properties.Resources)).GetObject("welvoDexLogo") as System.Drawing.Bitmap;
			MemoryStream memStream = new MemoryStream();
			// If the resource is missing or is not a Bitmap, the as cast yields null and this call
			// throws NullReferenceException.
			bitmap.Save(memStream, ImageFormat.Png);
			// Save leaves the stream position at the end, and BitmapImage reads from the current
			// position, so the stream must be rewound first.
			memStream.Position = 0;

			BitmapImage bitmapImage = new BitmapImage();
			bitmapImage.BeginInit();
			bitmapImage.StreamSource = memStream;
			bitmapImage.EndInit();

			LogoImage.Source = bitmapImage;
		}

	}

}
