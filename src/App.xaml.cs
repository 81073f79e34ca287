/*
 * Sets up the root page around one MainPage and sends incoming app links into its browser.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Carousel
{
	public partial class App : global::Xamarin.Forms.Application
	{
		MainPage mainPage;
		
		public App ()
		{
			InitializeComponent ();
			
			mainPage = new MainPage () {
				Title = "Carousel"
			};
			
			// Only iOS gets a NavigationPage, whose Back toolbar item steps back in the browser
			// history; other platforms show the bare page and rely on its back-button handling.
			MainPage = Device.RuntimePlatform == "iOS"
				? new NavigationPage (mainPage) {
					BarBackgroundColor = Color.FromHex ("#101010"),
					BarTextColor = Color.White,
					ToolbarItems = {
						new ToolbarItem ("Back", "", () => {
							mainPage.Browser.GoBack ();
						}, ToolbarItemOrder.Default)
					}
				}
				: (Page)mainPage;
		}
		
		protected override void OnAppLinkRequestReceived (Uri uri)
		{
			mainPage.Browser.Source = uri.AbsoluteUri;
			base.OnAppLinkRequestReceived (uri);
		}
		
		protected override void OnStart ()
		{
		}
		protected override void OnSleep ()
		{
		}
		protected override void OnResume ()
		{
		}
	}
}
