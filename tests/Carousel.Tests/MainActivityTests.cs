using System.IO;
using Android.App;
using Android.Content;
using Android.Provider;
using Android.Webkit;
using Carousel.Droid;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xunit;
using Uri = Android.Net.Uri;

namespace Carousel.Tests
{
    // One class, so xunit runs these one at a time: Xamarin.Forms' state is static.
    public class MainActivityTests
    {
        const string Link = "https://www.storefront.example/product/42";

        static MainActivity Start(Intent intent = null, bool cameraAccess = false)
        {
            Android.OS.Environment.ExternalStorageDirectory = new Java.IO.File(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "carousel-tests")).FullName);
            var activity = new MainActivity();
            activity.PackageManager.HandledActions.Add(MediaStore.ActionImageCapture);
            if (cameraAccess)
            {
                activity.GrantedPermissions.Add(Android.Manifest.Permission.Camera);
                activity.GrantedPermissions.Add(Android.Manifest.Permission.ReadExternalStorage);
            }
            activity.Create(intent ?? new Intent(Intent.ActionMain));
            return activity;
        }

        static Android.Webkit.WebView WebView(MainActivity activity) => activity.WebViewRenderer.Control;

        /// <summary>
        /// Throws a NullReferenceException when no activity was started, so callers use it only
        /// after a tap that opened the chooser.
        /// </summary>
        static Intent[] Offered(MainActivity activity) => (Intent[])activity.StartedIntent.Extras[Intent.ExtraInitialIntents];

        [Fact]
        public void LaunchShowsTheStartPageInTheMainTheme()
        {
            var activity = Start();

            Assert.Equal(SharedConstants.StartPage, WebView(activity).Url);
            Assert.Equal(Resource.Style.MainTheme, activity.ThemeId);
            Assert.Equal(WindowSoftInputModeAdjust.Resize, activity.SoftInputMode);
            Assert.IsType<AndroidWebViewClient>(WebView(activity).WebViewClient);
            Assert.IsType<AndroidChromeClient>(WebView(activity).WebChromeClient);
        }

        [Fact]
        public void AppLinksOpenInTheAppAtLaunchAndWhileItRuns()
        {
            var activity = Start(new Intent(Intent.ActionView, Uri.Parse(Link)));
            // Both the launch intent and a later NewIntent carry a view link; the second uses http
            // to show that this scheme is taken too.
            Assert.Equal(Link, WebView(activity).Url);

            activity.NewIntent(new Intent(Intent.ActionView, Uri.Parse("http://www.storefront.example/cart")));
            Assert.Equal("http://www.storefront.example/cart", WebView(activity).Url);
        }

        [Fact]
        public void BackGoesBackInTheWebViewAndTheAppStays()
        {
            var activity = Start();
            WebView(activity).LoadUrl(Link);

            // With two pages in history, back is expected to go to the start page rather than
            // finish the activity.
            activity.OnBackPressed();

            Assert.Equal(SharedConstants.StartPage, WebView(activity).Url);
            Assert.False(activity.IsFinishing);
        }

        [Fact]
        public void FileInputOffersGalleryAndCameraAndGivesThePickedItem()
        {
            var activity = Start(cameraAccess: true);
            var input = WebView(activity).TapFileInput();

            Assert.Equal("Select your profile picture", activity.StartedIntent.Extras[Intent.ExtraTitle]);
            Assert.Equal("image/*", ((Intent)activity.StartedIntent.Extras[Intent.ExtraIntent]).Type);
            var capture = Assert.Single(Offered(activity));
            Assert.Equal(MediaStore.ActionImageCapture, capture.Action);
            // The camera's output is expected to be a file URI in the Pictures folder under shared
            // storage, named UserProfile_ with fourteen digits.
            Assert.Matches(@"^file:///.*/Pictures/UserProfile_\d{14}\.jpg$", capture.Extras["output"].ToString());

            activity.AnswerActivity(Result.Ok, new Intent(null, Uri.Parse("content://media/external/images/media/7")));

            Assert.Equal("content://media/external/images/media/7", Assert.Single((Uri[])input.Value).ToString());
        }

        [Fact]
        public void CameraAnswerGivesThePhotoAndCancelGivesNull()
        {
            var activity = Start(cameraAccess: true);
            var photo = WebView(activity).TapFileInput();
            var output = Offered(activity)[0].Extras["output"].ToString();
            // The camera returns no data, so the page is expected to get the output URI it was
            // offered.
            activity.AnswerActivity(Result.Ok, null);
            Assert.Equal(output, Assert.Single((Uri[])photo.Value).ToString());

            var cancelled = WebView(activity).TapFileInput();
            activity.AnswerActivity(Result.Canceled, null);
            Assert.True(cancelled.Answered);
            Assert.Null(cancelled.Value);

            // With no action handled, the chooser included, the stub's StartActivityForResult
            // throws ActivityNotFoundException; the test still expects the input to be answered
            // rather than left waiting.
            activity.PackageManager.HandledActions.Clear();
            Assert.True(WebView(activity).TapFileInput().Answered);
        }

        [Fact]
        public void WithoutCameraAccessFileInputAsksForItThenOffersTheGalleryAlone()
        {
            var activity = Start();
            WebView(activity).TapFileInput();

            Assert.Equal(new[] { Android.Manifest.Permission.Camera, Android.Manifest.Permission.ReadExternalStorage }, activity.RequestedPermissions);
            Assert.Equal(42, activity.PermissionRequestCode);
            activity.AnswerPermissions(false);
            // After a denial the chooser still opens, but with no camera intent.
            Assert.Empty(Offered(activity));

            var withoutCameraApp = Start(cameraAccess: true);
            // Access granted but no camera app installed also leaves the gallery alone.
            withoutCameraApp.PackageManager.HandledActions.Remove(MediaStore.ActionImageCapture);
            WebView(withoutCameraApp).TapFileInput();
            Assert.Empty(Offered(withoutCameraApp));
        }

        [Fact]
        public void StopFlushesCookies()
        {
            var activity = Start();
            // The flush count is static and shared by all tests, so the check compares against the
            // count taken before Stop.
            var flushes = CookieManager.Instance.Flushes;

            activity.Stop();

            Assert.Equal(flushes + 1, CookieManager.Instance.Flushes);
        }
    }
}
