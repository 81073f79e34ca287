/*
 * Lets shared code ask for back navigation: GoBack raises GoBackOnNativeEventListener for a
 * platform handler to act on, then always returns true.
 */
using System;
using Xamarin.Forms;

namespace Carousel
{
    public class CustomWebView : WebView
    {
        public event EventHandler<EventArgs> GoBackOnNativeEventListener;
        
        public bool GoBack()
        {
            GoBackOnNative();
            
            return true;
        }

        private void GoBackOnNative()
        {
            GoBackOnNativeEventListener(this, EventArgs.Empty);
        }
    }
}
