// Stand-in for the Android system under the app: its manifest (AndroidManifest.xml beside the program), its data
// folder ($NORVITIX_DATA), finding the app's classes, delivering broadcasts to the receivers the manifest declares,
// the network redirect to NORVITIX_SERVER for WebRequest/WebClient; and Android.Runtime.ResourceIdManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Xml.Linq;
using Android.Content;
using Xamarin.Forms;

namespace Android.Runtime
{
    static class Host
    {
        public static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        static XElement manifest;
        static List<Assembly> apps;
        static bool started;

        public static XElement Manifest => manifest ??= XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));

        public static string DataDir
        {
            get
            {
                var d = Environment.GetEnvironmentVariable("NORVITIX_DATA");
                if (string.IsNullOrEmpty(d)) d = Path.Combine(Path.GetTempPath(), "norvitix-data");
                Directory.CreateDirectory(d);
                return d;
            }
        }

        static bool UsesAndroid(string file)
        {
            try
            {
                using var pe = new PEReader(File.OpenRead(file));
                if (!pe.HasMetadata) return false;
                var md = pe.GetMetadataReader();
                return md.AssemblyReferences.Any(h => md.GetString(md.GetAssemblyReference(h).Name) == "Mono.Android");
            }
            catch (BadImageFormatException) { return false; }
        }

        // The assemblies built against this stand-in (the app and its host), loaded from the program's folder.
        public static List<Assembly> AppAssemblies()
        {
            if (apps == null)
            {
                foreach (var f in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                    if (UsesAndroid(f)) Assembly.Load(AssemblyName.GetAssemblyName(f));
                apps = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "Mono.Android")).ToList();
            }
            return apps;
        }

        public static Type FindType(string name) =>
            AppAssemblies().Prepend(typeof(Host).Assembly).Select(a => a.GetType(name, false, true)).FirstOrDefault(t => t != null);

        public static void Broadcast(Intent intent)
        {
            foreach (var r in Manifest.Descendants("receiver"))
                if (r.Descendants("action").Any(a => (string)a.Attribute(A + "name") == intent.Action))
                {
                    var receiver = (BroadcastReceiver)Activator.CreateInstance(FindType((string)r.Attribute(A + "name")));
                    Screen.Run(() => receiver.OnReceive(Android.App.Application.Context, intent));
                }
        }

        // Once per process: the app's resource ids go to the libraries; requests made through WebRequest/WebClient
        // follow NORVITIX_SERVER; the tray and the map of the page on screen are shown in the screen dump.
        public static void Start()
        {
            if (started) return;
            started = true;
            ResourceIdManager.UpdateIdValues();
            WebRequest.RegisterPrefix("http://", new Redirect());
            WebRequest.RegisterPrefix("https://", new Redirect());
            Screen.Overlays.Add(Android.App.NotificationManager.Describe);
            Screen.Overlays.Add(Xamarin.Forms.Platform.Android.PageRenderer.DescribeShown);
        }

        class Redirect : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                var server = Environment.GetEnvironmentVariable("NORVITIX_SERVER");
                if (!string.IsNullOrEmpty(server))
                {
                    var s = new Uri(server);
                    uri = new UriBuilder(uri) { Scheme = s.Scheme, Host = s.Host, Port = s.Port }.Uri;
                }
                return WebRequest.CreateDefault(uri);
            }
        }
    }

    public static class ResourceIdManager
    {
        static bool done;

        // Calls the app's Resource.UpdateIdValues, which hands the app's ids to the libraries' Resource classes.
        public static void UpdateIdValues()
        {
            if (done) return;
            done = true;
            foreach (var t in Host.AppAssemblies().SelectMany(a => a.GetTypes()).Where(t => t.Name == "Resource"))
                t.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static)?.Invoke(null, null);
        }
    }
}
