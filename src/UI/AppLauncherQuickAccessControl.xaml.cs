/*
 * Loads its XAML and binds it to a new AppLauncherQuickAccessViewModel, one per control instance,
 * with no further logic.
 */
using AppLauncherHubModule.ViewModels;
using System.Windows.Controls;

namespace AppLauncherHubModule.UI
{
	/// <summary>
	/// Interaction logic for AppLauncherQuickAccessControl.xaml
	/// </summary>
	public partial class AppLauncherQuickAccessControl : UserControl
	{
		public AppLauncherQuickAccessControl()
		{
			this.InitializeComponent();
			this.DataContext = new AppLauncherQuickAccessViewModel();
		}
	}
}
