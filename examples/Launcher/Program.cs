// Does Android's part: starts MainActivity with its launch intent, then takes each line of standard
// input as what the device or its user does, and prints what the device then shows.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Provider;
using Android.Webkit;
using Carousel.Droid;

var storage = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "carousel-storage"));
Android.OS.Environment.ExternalStorageDirectory = new Java.IO.File(storage.FullName);
// A launch URL that Routed rejects ends the run before any activity is made.
if (args.Length > 0 && !Routed(args[0]))
{
    return;
}
var activity = new MainActivity();
// This device has a camera app.
activity.PackageManager.HandledActions.Add(MediaStore.ActionImageCapture);
activity.Create(args.Length > 0 ? ViewIntent(args[0]) : new Intent(Intent.ActionMain));
var webView = activity.WebViewRenderer.Control;
// Finds the Resource.Style constant whose value equals ThemeId; First throws if the theme matches
// none of them.
Console.WriteLine($"theme: {typeof(Resource.Style).GetFields().First(field => (int)field.GetValue(null) == activity.ThemeId).Name}");
Console.WriteLine($"soft input mode: {activity.SoftInputMode}");
Show();

FileInput input = null;
string line;
while (!activity.IsFinishing && (line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Taken before the step, so that a flush the step causes shows up as a rise in the check
    // below.
    var flushes = CookieManager.Instance.Flushes;
    try
    {
        // A two-word line is keyed by its first word plus " URL", and any other line by the whole
        // trimmed line: "open x" gives "open URL" and " back " gives "back", but "back now" gives
        // "back URL" and falls to default.
        switch (words.Length == 2 ? words[0] + " URL" : line.Trim())
        {
            case "open URL": webView.LoadUrl(words[1]); break;
            case "link URL": if (Routed(words[1])) activity.NewIntent(ViewIntent(words[1])); break;
            case "back": activity.OnBackPressed(); break;
            case "file": input = webView.TapFileInput(); break;
            case "grant": activity.AnswerPermissions(true); break;
            case "deny": activity.AnswerPermissions(false); break;
            case "pick URL": activity.AnswerActivity(Result.Ok, new Intent(null, Android.Net.Uri.Parse(words[1]))); break;
            case "shoot": Shoot(); break;
            case "cancel": activity.AnswerActivity(Result.Canceled, null); break;
            case "stop": activity.Stop(); break;
            default: Console.WriteLine($"can't read: {line}"); continue;
        }
    }
    catch (InvalidOperationException e)
    {
        Console.WriteLine(e.Message);
        continue;
    }
    Show();
    // The page's answer is reported once, and then the input is forgotten so that later lines
    // don't repeat it.
    if (input?.Answered == true)
    {
        Console.WriteLine($"page received: {(input.Value == null ? "null" : string.Join(", ", (Android.Net.Uri[])input.Value))}");
        input = null;
    }
    if (CookieManager.Instance.Flushes > flushes)
    {
        Console.WriteLine("cookies flushed");
    }
    if (activity.IsFinishing)
    {
        Console.WriteLine("activity finished");
    }
}

// Android hands a URL to the app only when one of MainActivity's intent filters takes its scheme and host.
static bool Routed(string url)
{
    var routed = Uri.TryCreate(url, UriKind.Absolute, out var uri) && typeof(MainActivity).GetCustomAttributes<IntentFilterAttribute>()
        .Any(filter => filter.Actions.Contains(Intent.ActionView) && filter.DataScheme == uri.Scheme && filter.DataHost == uri.Host);
    if (!routed)
    {
        Console.WriteLine($"left to the browser: {url}");
    }
    return routed;
}

static Intent ViewIntent(string url) => new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));

// The camera app, offered beside the gallery pick, writes the photo to its output URI and returns no data.
void Shoot()
{
    // With no chooser open, the null-conditional gives null and this throws, as it also does when
    // the chooser offers no extra intent.
    var capture = ((Intent[])activity.StartedIntent?.Extras[Intent.ExtraInitialIntents])?.FirstOrDefault()
        ?? throw new InvalidOperationException("no camera is offered");
    File.WriteAllBytes(new Uri(capture.Extras["output"].ToString()).LocalPath, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
    activity.AnswerActivity(Result.Ok, null);
}

void Show()
{
    Console.WriteLine($"web view: {webView.Url}");
    if (activity.RequestedPermissions != null)
    {
        Console.WriteLine($"permission dialog: {string.Join(", ", activity.RequestedPermissions)} (request {activity.PermissionRequestCode})");
    }
    var chooser = activity.StartedIntent;
    if (chooser != null)
    {
        Console.WriteLine($"chooser: {chooser.Extras[Intent.ExtraTitle]}");
        // Lists the chooser's main intent and then the offered ones; the camera intent has no
        // type, so its output URI is printed instead.
        foreach (var offered in ((Intent[])chooser.Extras[Intent.ExtraInitialIntents]).Prepend((Intent)chooser.Extras[Intent.ExtraIntent]))
        {
            Console.WriteLine($"  {offered.Action} {offered.Type ?? offered.Extras["output"]}");
        }
    }
}
