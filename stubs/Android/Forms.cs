// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, the activity that loads the app and the
// web view's renderer, on the stand-in device.
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Platform.Android;
using AndroidSpecific = Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

[assembly: ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(WebViewRenderer))]

namespace Xamarin.Forms
{
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        // Main-thread work runs at once: the stand-in device has one thread.
        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

            public void BeginInvokeOnMainThread(Action action) => action();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            /// <summary>
            /// The remaining services throw NotSupportedException here, where Xamarin.Forms carries
            /// them out on Android.
            /// </summary>
            public Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
            public Color GetNamedColor(string name) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs
    {
        public ElementChangedEventArgs(TElement newElement)
        {
            NewElement = newElement;
        }

        public TElement NewElement { get; }
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;

        // The renderer of the web view that the main page shows.
        public WebViewRenderer WebViewRenderer { get; private set; }
        // The window's soft input mode, as the app's platform-specific sets it.
        public WindowSoftInputModeAdjust SoftInputMode { get; private set; }

        protected void LoadApplication(Application application)
        {
            this.application = application;
            application.PropertyChanged += OnApplicationPropertyChanged;
            // Expects the main page to be a ContentPage whose content is a WebView and renders
            // only that, where Xamarin.Forms renders the whole page.
            var webView = (WebView)((ContentPage)application.MainPage).Content;
            WebViewRenderer = Registrar.Registered.GetHandlerForObject<WebViewRenderer>(webView, this);
            WebViewRenderer.SetElement(webView);
            CheckForAppLink(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            CheckForAppLink(intent);
        }

        public override void OnBackPressed()
        {
            if (!application.MainPage.SendBackButtonPressed())
            {
                base.OnBackPressed();
            }
        }

        void CheckForAppLink(Intent intent)
        {
            if (intent?.Action == Intent.ActionView && intent.DataString != null)
            {
                application.SendOnAppLinkRequestReceived(new Uri(intent.DataString));
            }
        }

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == AndroidSpecific.Application.WindowSoftInputModeAdjustProperty.PropertyName)
            {
                SoftInputMode = application.On<PlatformConfiguration.Android>().GetWindowSoftInputModeAdjust();
            }
        }
    }

    public class WebViewRenderer : IRegisterable
    {
        readonly Context context;

        public WebViewRenderer(Context context)
        {
            this.context = context;
        }

        public global::Android.Webkit.WebView Control { get; private set; }
        public WebView Element { get; private set; }

        public void SetElement(WebView element)
        {
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<WebView>(element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            // Xamarin.Forms' renderer also gives the control its own WebViewClient and
            // WebChromeClient; here it has none until the app sets them.
            Control = new global::Android.Webkit.WebView(context);
            e.NewElement.GoBackRequested += (sender, args) => Control.GoBack();
            e.NewElement.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == WebView.SourceProperty.PropertyName)
                {
                    LoadSource();
                }
            };
            LoadSource();
        }

        void LoadSource()
        {
            // Only a UrlWebViewSource is loaded; Xamarin.Forms' renderer also loads an
            // HtmlWebViewSource.
            if (Element.Source is UrlWebViewSource source)
            {
                Control.LoadUrl(source.Url);
            }
        }
    }
}
