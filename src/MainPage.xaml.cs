/*
 * Shows a full-size CustomWebView that opens the shared start page and is exposed as Browser so
 * App can navigate it. The hardware back button becomes browser back navigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Carousel
{
	public partial class MainPage : global::Xamarin.Forms.ContentPage
	{
		public CustomWebView Browser;
		public MainPage ()
		{
			InitializeComponent ();
			{
				Browser = new CustomWebView {VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Source = SharedConstants.StartPage
							};

				Content = Browser;
			}
		}

		Thickness SetPagePadding()
		{
			int iOSTopPadding = 0;
			switch (Device.RuntimePlatform) {
			case "iOS":
				iOSTopPadding = 20;
				break;
			}
			return new Thickness(0, iOSTopPadding, 0, 0);
		}

		protected override bool OnBackButtonPressed()
		{

			// The cast holds because the constructor set Content to Browser.
			var webView = (WebView)Content;
			webView.GoBack();

			// Return true because we don't want to exit the page
			return true;

		}
	}
}
