/*
 * Reads the module's embedded resources through Utils: the client page must contain every braced
 * placeholder, the stylesheet and scripts must be present, the logo must begin with the PNG
 * signature, and unknown names must give an empty string or array instead of an error.
 */
using System.Linq;
using Xunit;

namespace AppLauncherHubModule.Tests
{
	// The module reads its logo and client page from embedded resources under these names.
	public class ResourceTests
	{
		[Fact]
		public void ClientPageAndItsPartsAreEmbeddedUnderTheNamesTheModuleReads()
		{
			var html = Utils.ReadTextResource("AppLauncherHubModule.ClientUI.Source.HtmlContent.html");

			foreach (var placeholder in new[] { "{sitecss}", "{JqueryJS}", "{AppLauncherControlJS}", "{LaunchAppLabelJS}", "{StopAppLabelJS}", "{INPROGRESSTEXT}" })
			{
				Assert.Contains(placeholder, html);
			}
			Assert.NotEmpty(Utils.ReadTextResource("AppLauncherHubModule.ClientUI.Source.css.site.css"));
			Assert.Contains("function onMessage", Utils.ReadTextResource("AppLauncherHubModule.ClientUI.Source.js.AppLauncherControl.min.js"));
			Assert.Contains("jQuery v3.3.1", Utils.ReadTextResource("AppLauncherHubModule.ClientUI.Source.js.jquery-3-3-1-min.js"));
		}

		[Fact]
		public void LogoIsAnEmbeddedPng()
		{
			var logo = Utils.ReadImageResource("AppLauncherHubModule.Images.welvoDexLogo.png");

			// Every PNG file starts with byte 0x89 followed by the letters PNG.
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, logo.Take(4));
		}

		[Fact]
		public void MissingResourcesReadAsEmpty()
		{
			// A resource name with nothing embedded reads as an empty string, and an image as an
			// empty array.
			Assert.Equal(string.Empty, Utils.ReadTextResource("AppLauncherHubModule.Missing.txt"));
			Assert.Empty(Utils.ReadImageResource("AppLauncherHubModule.Images.missing.png"));
		}
	}
}
