// Stand-in for the Android device (Mono.Android): activities, intents, permissions, the web view and
// storage, with the steps by which a host drives them. Files live on this machine, under the
// storage folder that the host sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public bool AutoVerify { get; set; }
    }

    public class Application : Context
    {
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Activity : Context
    {
        public ISet<string> GrantedPermissions { get; } = new HashSet<string>();
        public Intent Intent { get; set; }
        public int ThemeId { get; private set; }
        public bool IsFinishing { get; private set; }
        public string[] RequestedPermissions { get; private set; }
        public int PermissionRequestCode { get; private set; }
        public Intent StartedIntent { get; private set; }
        public int StartedRequestCode { get; private set; }

        // The host's steps.
        public void Create(Intent intent)
        {
            Intent = intent;
            OnCreate(null);
        }

        public void NewIntent(Intent intent) => OnNewIntent(intent);

        public void Stop() => OnStop();

        public void AnswerPermissions(bool grant)
        {
            var permissions = RequestedPermissions ?? throw new InvalidOperationException("no permission dialog is open");
            RequestedPermissions = null;
            if (grant)
            {
                GrantedPermissions.UnionWith(permissions);
            }
            OnRequestPermissionsResult(PermissionRequestCode, permissions, permissions.Select(CheckSelfPermission).ToArray());
        }

        public void AnswerActivity(Result result, Intent data)
        {
            if (StartedIntent == null)
            {
                throw new InvalidOperationException("no activity was started for a result");
            }
            StartedIntent = null;
            OnActivityResult(StartedRequestCode, result, data);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed() => Finish();

        public void Finish() => IsFinishing = true;

        public void SetTheme(int resid) => ThemeId = resid;

        public Permission CheckSelfPermission(string permission) => GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;

        /// <summary>
        /// Only records the request for the host to answer with AnswerPermissions, where Android
        /// shows a permission dialog.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            RequestedPermissions = permissions;
            PermissionRequestCode = requestCode;
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            StartedIntent = intent.ResolveActivity(PackageManager) != null ? intent : throw new ActivityNotFoundException();
            StartedRequestCode = requestCode;
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        /// <summary>
        /// Each context gets its own package manager here, so apps added to one activity's set are
        /// not seen by another.
        /// </summary>
        public PackageManager PackageManager { get; } = new PackageManager();
    }

    public class ComponentName
    {
    }

    public class ActivityNotFoundException : Exception
    {
    }

    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";

        public Intent(string action, Android.Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public string DataString => Data?.ToString();
        public string Type { get; private set; }
        /// <summary>
        /// A dictionary that is never null and throws on a missing key, unlike Android's Extras,
        /// which is null before any extra is put and gives null for an absent key.
        /// </summary>
        public IDictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Sets only the type, whereas Android's setType also clears the data URI.
        /// </summary>
        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, object value)
        {
            Extras[name] = value;
            return this;
        }

        // The installed app that would take this intent; null when none would.
        public ComponentName ResolveActivity(PackageManager packageManager) => packageManager.HandledActions.Contains(Action) ? new ComponentName() : null;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum LaunchMode
    {
        SingleTask = 2
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public class PackageManager
    {
        // The intent actions that the installed apps handle.
        public ISet<string> HandledActions { get; } = new HashSet<string> { Intent.ActionChooser };
    }
}

namespace Android.Runtime
{
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(object value);
    }

    public class WebViewClient
    {
        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    public class WebChromeClient
    {
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;

        public abstract class FileChooserParams
        {
        }
    }

    // What the page's file input receives.
    public class FileInput : IValueCallback
    {
        public bool Answered { get; private set; }
        public object Value { get; private set; }

        public void OnReceiveValue(object value)
        {
            Answered = true;
            Value = value;
        }
    }

    public class WebView
    {
        readonly List<string> history = new List<string>();

        public WebView(Context context)
        {
        }

        public string Url => history.LastOrDefault();
        public WebViewClient WebViewClient { get; private set; }
        public WebChromeClient WebChromeClient { get; private set; }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

        /// <summary>
        /// Only records the URL, at once; Android loads it asynchronously and reports to the
        /// WebViewClient, whose OnPageFinished is never called here.
        /// </summary>
        public void LoadUrl(string url)
        {
            history.Add(url);
        }

        public void GoBack()
        {
            if (history.Count > 1)
            {
                history.RemoveAt(history.Count - 1);
            }
        }

        // The page's file input tapped: its WebChromeClient is asked to show a chooser.
        public FileInput TapFileInput()
        {
            var input = new FileInput();
            // Passes no FileChooserParams, where Android's WebView passes the input's parameters.
            WebChromeClient?.OnShowFileChooser(this, input, null);
            return input;
        }
    }

    public class CookieManager
    {
        public static CookieManager Instance { get; } = new CookieManager();

        public int Flushes { get; private set; }

        /// <summary>
        /// Only counts calls, where Android writes the cookies to storage.
        /// </summary>
        public void Flush() => Flushes++;
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string uriString;

        Uri(string uriString)
        {
            this.uriString = uriString;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public override string ToString() => uriString;
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";

        // The device's shared storage; the host sets it.
        public static Java.IO.File ExternalStorageDirectory { get; set; }

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(ExternalStorageDirectory, type);
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";

        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
            }
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            AbsolutePath = Path.GetFullPath(path);
        }

        public File(File parent, string child) : this(Path.Combine(parent.AbsolutePath, child))
        {
        }

        public string AbsolutePath { get; }

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);

        // Makes this folder only when its parent is there.
        public bool Mkdir() => !Exists() && Directory.Exists(Path.GetDirectoryName(AbsolutePath)) && Directory.CreateDirectory(AbsolutePath).Exists;
    }
}
