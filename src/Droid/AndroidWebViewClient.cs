/*
 * Android WebViewClient that passes page-finished events to the base implementation and adds
 * nothing of its own.
 */
using Android.Content;
using Android.Runtime;
using Android.Webkit;
using Carousel.Droid;

namespace Carousel.Droid
{
    public class AndroidWebViewClient : WebViewClient
    {
        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
        }
    }
}
