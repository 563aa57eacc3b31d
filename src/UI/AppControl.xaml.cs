/*
 * A WPF control that builds an AppViewModel from the hub display service and display id and sends
 * every size change to the view model's ResizeCommand. Once loaded, it waits one second and then
 * runs EmbedAppCommand with the control's presentation source.
 */
using AppLauncherHubModule.Interfaces;
using AppLauncherHubModule.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace AppLauncherHubModule.UI
{
	/// <summary>
	/// Interaction logic for AppControl.xaml
	/// </summary>
	public partial class AppControl : UserControl
	{
		public AppControl(IHubDisplayService hubDisplayService, Guid displayId)
		{
			this.InitializeComponent();
			this.SizeChanged += new SizeChangedEventHandler(this.OnResize);
			this.DataContext = new AppViewModel(hubDisplayService, displayId);
		}

		protected void OnResize(object s, SizeChangedEventArgs e) 
		{
			// The cast throws InvalidCastException if DataContext is replaced with anything other
			// than an AppViewModel.
			AppViewModel context = (AppViewModel)this.DataContext;
			context.ResizeCommand.Execute(e);
			this.InvalidateVisual();
		}
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// The task is not awaited, so the Loaded handler returns at once and the embed step
			// runs later on the UI context.
			PauseAndExecuteEmbedApp(1000);
		}

		private async Task PauseAndExecuteEmbedApp(int dueTime)
		{
			await Task.Delay(dueTime);
			AppViewModel context = (AppViewModel)this.DataContext;
			// PresentationSource.FromVisual returns null if the control has left the visual tree
			// by the time the delay ends.
			context.EmbedAppCommand.Execute(PresentationSource.FromVisual(this));
		}
	}
}
