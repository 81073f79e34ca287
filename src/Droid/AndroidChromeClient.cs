/*
 * Answers a web page's file-input request on Android with a chooser that always offers a gallery
 * image pick, plus a camera capture when camera and storage permissions are granted.
 * OnShowFileChooser stores the page's callback and either builds the chooser at once or asks
 * MainActivity for permissions. After that request, MainActivity calls BuildFileChooserIntent
 * back. The chooser is started through MainActivity.StartActivity, whose result reaches
 * OnActivityResult here. That method hands the page the picked image URI, the camera photo URI or
 * null, then clears the stored callback.
 */
using Android.Webkit;
using Carousel;
using Carousel.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;
using WebView = Android.Webkit.WebView;

namespace Carousel.Droid
{
    public class AndroidChromeClient : WebChromeClient
    {
        /// <summary>
        /// Request code sent with the chooser; MainActivity passes it back to OnActivityResult,
        /// which does not inspect it.
        /// </summary>
        private static readonly int FILE_UPLOAD = 1; 

        /// <summary>
        /// Page callback waiting for the chosen files; set by OnShowFileChooser, then answered and
        /// cleared in OnActivityResult.
        /// </summary>
        IValueCallback mFilePathCallback;
        /// <summary>
        /// File URI the camera intent is told to write to; returned to the page when the result
        /// carries no data string.
        /// </summary>
        Android.Net.Uri  mCameraPhotoPath;
 
        /// <summary>
        /// On Ok, a returned data string (a gallery pick) wins; if there is none, the camera photo
        /// URI is used when one was set. A cancel, or Ok with neither source, passes null.
        /// </summary>
        private void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
            Android.Net.Uri[] results = null;
            if (resultCode == Android.App.Result.Ok)
            {
                if (data == null || data.DataString == null)
                {
                    if (mCameraPhotoPath != null)
                    {
                        results = new Android.Net.Uri[]{ mCameraPhotoPath };
                    }
                }
                else
                {
                    if (data.DataString != null)
                    {
                        results = new Android.Net.Uri[] { Android.Net.Uri.Parse(data.DataString) };
                    }
                }
            }
            mFilePathCallback.OnReceiveValue(results);
            mFilePathCallback = null;
        }
 
        /// <summary>
        /// Returning true tells the WebView that this client takes over the request and will answer
        /// filePathCallback itself.
        /// </summary>
        public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            // The Forms context is cast to MainActivity, whose helpers check and request
            // permissions and start the chooser.
            MainActivity appActivity = Xamarin.Forms.Forms.Context as MainActivity;
            mFilePathCallback = filePathCallback;
            if (CheckCameraPermissions(appActivity))
            {
                BuildFileChooserIntent(appActivity);
            }
            else
            {
                // MainActivity keeps this client and calls BuildFileChooserIntent once the
                // permission answer arrives, whether or not it was granted.
                appActivity.PromptForCameraPermissions(this);
            }
            return true;
        }

        private bool CheckCameraPermissions(MainActivity appActivity)
        {
            // Camera and external-storage read access must both be granted; if either is missing,
            // the caller takes the permission prompt path.
            return appActivity.CheckPermission(Android.Manifest.Permission.Camera) && appActivity.CheckPermission(Android.Manifest.Permission.ReadExternalStorage);
        }

        /// <summary>
        /// Public because MainActivity calls it after a permission answer. Permissions are checked
        /// again here, so after a denial the chooser still opens with only the gallery option.
        /// </summary>
        public void BuildFileChooserIntent(MainActivity appActivity)
        {
            Android.Content.Intent captureIntent = null;

            // verify we have permissions to call the camera
            if (CheckCameraPermissions(appActivity))
            {
                // build picture proper intents.
                captureIntent = new Android.Content.Intent(Android.Provider.MediaStore.ActionImageCapture);

                // setup file directory for camera intent and create location for photo
                Java.IO.File photoFile = null;

                // Capture is offered only when some installed app can handle the camera intent;
                // otherwise captureIntent is dropped.
                if (captureIntent.ResolveActivity(appActivity.PackageManager) != null)
                {
                    // Create the File where the photo should go
                    try
                    {
                        // build file name for cached image on the OS for populating the image message.
                        string imageFileName = $"UserProfile_{System.DateTime.Now.ToString("yyyyMMddHHmmss")}.jpg";
                        // Photos go to the shared public Pictures folder, which is created if
                        // absent; the file name carries a timestamp down to the second.
                        Java.IO.File storageDir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures);
                        if (!storageDir.Exists())
                        {
                            storageDir.Mkdir();
                        }
                        photoFile = new Java.IO.File(storageDir, imageFileName);
                        captureIntent.PutExtra("PhotoPath", mCameraPhotoPath);    
                    }
                    catch (System.Exception)
                    {
                        // Error occurred while creating the File
                    }

                    // Continue only if the File was successfully created
                    if (photoFile != null)
                    {
                        // Remembered so OnActivityResult can return it, because a camera result
                        // may come back without a data string.
                        mCameraPhotoPath = Android.Net.Uri.FromFile(photoFile);
                        // "output" is the extra that a capture app writes the full-size image to.
                        captureIntent.PutExtra("output", Android.Net.Uri.FromFile(photoFile));

                    }
                    else
                    {
                        captureIntent = null;
                    }
                }
                else
                {
                    captureIntent = null;
                }
            }

            // Gallery option: pick any image from external media storage.
            Android.Content.Intent fileIntent = new Android.Content.Intent(Android.Content.Intent.ActionPick, Android.Provider.MediaStore.Images.Media.ExternalContentUri);
            fileIntent.SetType("image/*");

            Android.Content.Intent[] extraIntents = null;

            if (captureIntent != null)
            {
                extraIntents = new Android.Content.Intent[] { captureIntent };
            }
            else
            {
                // An empty array still fills ExtraInitialIntents, so the chooser lists only the
                // gallery option.
                extraIntents = new Android.Content.Intent[] { };
            } 

            // show intent chooser
            Android.Content.Intent chooserIntent = new Android.Content.Intent(Android.Content.Intent.ActionChooser);
            chooserIntent.PutExtra(Android.Content.Intent.ExtraTitle, "Select your profile picture");
            chooserIntent.PutExtra(Android.Content.Intent.ExtraIntent, fileIntent);
            // Initial intents appear as extra choices beside the apps that resolve the gallery
            // intent.
            chooserIntent.PutExtra(Android.Content.Intent.ExtraInitialIntents, extraIntents);
            // MainActivity.OnActivityResult forwards the result to this client's OnActivityResult.
            appActivity.StartActivity(chooserIntent, FILE_UPLOAD, this.OnActivityResult);
        } 
    }
}
