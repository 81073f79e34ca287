/*
 * Registers an Android renderer for CustomWebView that attaches custom web view and chrome clients
 * to the native control once a Forms element is bound.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Carousel.Droid;
using Android.Webkit;
using Android.Content;

[assembly: ExportRenderer(typeof(Carousel.CustomWebView), typeof(CustomWebViewRenderer))]

namespace Carousel.Droid
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        Android.Content.Context _context;

        public CustomWebViewRenderer(Context context) : base(context)
        {
            _context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            // Skipped when the element is being detached (NewElement null), so clients are only
            // set for a live element.
            if (e.NewElement != null)
            {
                Control.SetWebViewClient(new AndroidWebViewClient());
                Control.SetWebChromeClient(new AndroidChromeClient());
            }
        }
    }
}
