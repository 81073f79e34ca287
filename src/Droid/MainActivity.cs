/*
 * Launcher activity that hosts the Forms app and opens http and https links for the store host in
 * a single task. Beyond startup it relays platform results. StartActivity stores one result
 * callback, and OnActivityResult fires it and then clears it. PromptForCameraPermissions stores
 * the chrome client, and OnRequestPermissionsResult hands request 42 back to that client. Cookies
 * are flushed each time the activity stops.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Platform.Android; 

namespace Carousel.Droid
{
    /// <summary>
    /// One filter per scheme lets links of either kind open this activity. Handling size and
    /// orientation changes keeps the activity alive on rotation rather than recreating it.
    /// SingleTask sends links that arrive while it runs to OnNewIntent on the same instance.
    /// </summary>
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
        DataScheme = "http",
        DataHost = "www.storefront.example",
        AutoVerify = true
    )]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
        DataScheme = "https",
        DataHost = "www.storefront.example",
        AutoVerify = true
    )]

    [Activity(Label = "Carousel"
        , Icon = "@mipmap/icon"
        , Theme = "@style/SplashTheme"
        , MainLauncher = true
        , ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation
        , LaunchMode = LaunchMode.SingleTask
    ) ]
    
    public class MainActivity : FormsAppCompatActivity
    {
        // Handler for the result of the activity started by StartActivity; null when no result is
        // pending.
        Action<int, Android.App.Result, Android.Content.Intent> _resultCallback;
        // Chrome client waiting for a permission answer; set by PromptForCameraPermissions and not
        // cleared afterwards.
        AndroidChromeClient _client;
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Forms must be initialised before LoadApplication; once the app is loaded, the main
            // theme replaces the splash theme named in the Activity attribute.
            Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
            SetTheme(Resource.Style.MainTheme);
            // Resize mode shrinks the page when the soft keyboard opens, so focused inputs stay in
            // view.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }
        
        // Only one callback is held; a new call replaces it. A start failure answers it as cancelled.
        public void StartActivity(Android.Content.Intent intent, int requestCode, Action<int, Android.App.Result, Android.Content.Intent> resultCallback)
        {
            try
            {
                _resultCallback = resultCallback;
                StartActivityForResult(intent, requestCode);
            }
            catch (System.Exception) { OnActivityResult(requestCode, Result.Canceled, null); }
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // The callback fires for any request code and is cleared after one call, so a later
            // result with nothing pending is ignored.
            if (_resultCallback != null)
            {
                _resultCallback(requestCode, resultCode, data);
                _resultCallback = null;
            }
        }

        protected override void OnStop()
        {
            // persist cookies in between app instances
            Android.Webkit.CookieManager.Instance.Flush(); 
            base.OnStop();
        }


        // Runs instead of OnCreate when a link arrives while the single-task instance exists; the
        // new intent only goes to the base class.
        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            
            // 42 matches the code used by PromptForCameraPermissions. The chooser is rebuilt
            // whatever the grant results, since BuildFileChooserIntent checks permissions again
            // itself.
            if(_client != null && requestCode == 42)
            {
                _client.BuildFileChooserIntent(this);
            }
        }

        public bool CheckPermission(string permission)
        {

            if (CheckSelfPermission(permission) == Permission.Granted)
            {
                return true;
            }

            return false;
        }

        public void PromptForCameraPermissions(AndroidChromeClient client)
        {
            _client = client; 
            // Both permissions are asked for in one request; the answer arrives in
            // OnRequestPermissionsResult.
            RequestPermissions(new string[] { Android.Manifest.Permission.Camera, Android.Manifest.Permission.ReadExternalStorage }, 42);
        }
    }
}
