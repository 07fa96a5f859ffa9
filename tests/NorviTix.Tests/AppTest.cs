// Boots NorviTix as the phone does (LoadingActivity -> MainActivity -> App) against a fresh server replacement,
// and touches the screen as a finger does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using NorviTix.Server;
using NorviTix.ViewModels;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorviTix.Tests
{
    /// <summary>
    /// Tests share static state (console, Passing, Lag, Reply, lastTap and CommonClass), which is
    /// why the assembly turns off parallel runs.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        /// <summary>
        /// Append the method name and then its parameters, for example Key +
        /// "getguserinfo&amp;userid=1".
        /// </summary>
        public const string Key = "v1.ashx?key=norvitix-openapi&method=";
        /// <summary>
        /// This collects all console output, including the server's SMS lines that GetCode reads.
        /// </summary>
        static readonly StringWriter console = new StringWriter();
        static DateTime lastTap;
        WebApplication server, network;
        protected string Url, Data;
        // The network between the app and the server once Network() is called: requests wait while it is not Passing
        // and for Lag ms, and get Reply instead of the server's answer when that is set.
        protected static readonly ManualResetEventSlim Passing = new ManualResetEventSlim(true);
        protected static int Lag;
        protected static string Reply;

        /// <summary>
        /// Synchronized, because server threads and the test thread both write to it.
        /// </summary>
        static AppTest() => Console.SetOut(TextWriter.Synchronized(console));

        protected void Boot(Action<JsonObject> editSeed = null)
        {
            // This stops anything this instance started, so Boot may be called again.
            Dispose();
            // Lag and Reply are static, so they would otherwise carry over from the previous test.
            Lag = 0;
            Reply = null;
            int port = FreePort();
            server = FleetServer.Start(port, editSeed);
            Url = "http://127.0.0.1:" + port + "/";
            Data = Directory.CreateTempSubdirectory("norvitix-").FullName;
            // The app reads its server and data folder from these variables, which is how Offline,
            // Online and Network redirect it.
            Environment.SetEnvironmentVariable("NORVITIX_SERVER", Url);
            Environment.SetEnvironmentVariable("NORVITIX_DATA", Data);
            Launch();
        }

        static int FreePort()
        {
            // Port 0 lets the OS pick a free port, which is released again for the caller to use.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        protected void Network()
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            string proxy = "http://127.0.0.1:" + FreePort() + "/", url = Url;
            builder.WebHost.UseUrls(proxy);
            network = builder.Build();
            network.Run(async ctx =>
            {
                // Wait blocks, so it runs on a pool thread instead of the request handler's own
                // thread.
                await Task.Run(() => Passing.Wait());
                await Task.Delay(Lag);
                // While Reply is set, every request gets it unchanged, and otherwise the path and
                // query are forwarded to the server.
                await ctx.Response.WriteAsync(Reply ?? await new HttpClient().GetStringAsync(url + ctx.Request.Path.Value.TrimStart('/') + ctx.Request.QueryString));
            });
            // The proxy is started before the app is pointed at it.
            network.StartAsync().Wait();
            Environment.SetEnvironmentVariable("NORVITIX_SERVER", proxy);
        }

        // The phone loses its connection: the app's requests fail until Online().
        protected static void Offline() => Environment.SetEnvironmentVariable("NORVITIX_SERVER", "http://127.0.0.1:" + FreePort() + "/");

        /// <summary>
        /// This points straight at the server, so it also takes away a proxy set up by Network().
        /// </summary>
        protected void Online() => Environment.SetEnvironmentVariable("NORVITIX_SERVER", Url);

        // Starts the app afresh on the same server and data folder, as the launcher does.
        protected static void Launch()
        {
            Screen.Reset();
            Screen.Run(() => Android.App.NotificationManager.Tray.Clear());
            // These statics live in the process, so without a reset the previous run's state would
            // carry into the new start.
            CommonClass.isSecondReg = CommonClass.needScantobind = CommonClass.isforceupdate = false;
            CommonClass.superuserid = 0;
            CommonClass.tboxXingchengsum = null;
            CommonClass.ListXingCheng = new List<XingChengViewModel>();
            Android.App.Launcher.Start();
            Assert.True(Screen.WaitFor(() => Screen.Current != null), "no page after launch");
        }

        // Logs in from the login page and declines the update offered at login (the seed's version is newer).
        protected static void Login(string mobile = "13800138001", string password = "123456", bool offer = true)
        {
            On<LoginPage>();
            Screen.Type("Username", mobile);
            Screen.Type("Password", password);
            Tap("btnLogin");
            On<MainSinglePage>();
            if (offer) Answer("当前有新的版本", "否");
        }

        // A user with no car or box yet: 13800138004 / 123456.
        protected static void AddUser4(JsonObject seed) => seed["users"].AsArray().Add(new JsonObject
        {
            ["userid"] = 4, ["mobil"] = "13800138004", ["password"] = "e14fcd72fc01736928c70c08a0328de5",
            ["nickname"] = "王芳", ["qicheid"] = 0, ["registrationid"] = "", ["secretflag"] = "0", ["createday"] = -10
        });

        // Taps, first waiting for the element and for the app's tap lock (1 s since the last tap).
        protected static void Tap(string nameOrText)
        {
            Screen.WaitFor(() => Screen.Find(nameOrText) != null);
            // The app locks taps for 1 s, and 1100 ms adds a 100 ms margin: a tap 300 ms after the
            // last one sleeps 800 ms.
            var wait = lastTap.AddMilliseconds(1100) - DateTime.Now;
            if (wait > TimeSpan.Zero) Thread.Sleep(wait);
            Screen.Tap(nameOrText);
            lastTap = DateTime.Now;
        }

        protected static void Menu(string item)
        {
            Tap("imgUser");
            Tap(item);
        }

        protected static T On<T>(int ms = 10000) where T : Page
        {
            if (!Screen.WaitFor(() => Screen.Current is T, ms)) Assert.Fail("expected " + typeof(T).Name + ", screen:\n" + Screen.Dump());
            return (T)Screen.Current;
        }

        protected static void See(string text, int ms = 10000)
        {
            if (!Screen.WaitFor(() => Screen.Dump().Contains(text), ms)) Assert.Fail("\"" + text + "\" not shown, screen:\n" + Screen.Dump());
        }

        protected static void Gone(string text, int ms = 10000)
        {
            if (!Screen.WaitFor(() => !Screen.Dump().Contains(text), ms)) Assert.Fail("\"" + text + "\" still shown, screen:\n" + Screen.Dump());
        }

        // Waits until the screen stays the same for 600 ms, as a user looking at it would.
        protected static void Settle()
        {
            string last = null, now = Screen.Dump();
            // This stops when two dumps 600 ms apart match, or after 20 rounds (12 s) if the
            // screen keeps changing.
            for (int i = 0; i < 20 && now != last; i++)
            {
                Thread.Sleep(600);
                last = now;
                now = Screen.Dump();
            }
        }

        // Polls a condition off the UI thread (for questions to the server).
        protected static void Eventually(Func<bool> condition, string what)
        {
            // This polls every 50 ms and fails only once 10 s have passed with the condition still
            // false.
            for (var end = DateTime.Now.AddSeconds(10); !condition(); Thread.Sleep(50))
                if (DateTime.Now > end) Assert.Fail(what);
        }

        // Waits until the view model of the page shown has stopped loading.
        protected static void Loaded<T>(Func<T, bool> isLoading)
        {
            if (!Screen.WaitFor(() => Screen.Current.BindingContext is T vm && !isLoading(vm))) Assert.Fail(typeof(T).Name + " still loading");
        }

        protected static void Toast(string text)
        {
            if (!Screen.WaitFor(() => Screen.Toasts.Any(t => t.Contains(text)))) Assert.Fail("no toast \"" + text + "\": " + string.Join("; ", Screen.Run(() => Screen.Toasts.ToList())));
        }

        protected static void Answer(string alertText, string button = "OK")
        {
            // No alert counts as no match, so the wait goes on.
            if (!Screen.WaitFor(() => Screen.Alert?.Contains(alertText) == true)) Assert.Fail("no alert \"" + alertText + "\", screen:\n" + Screen.Dump());
            Screen.Answer(button);
        }

        protected static object Prop(string key) =>
            Screen.Run(() => Application.Current.Properties.TryGetValue(key, out var v) ? v : null);

        /// <summary>
        /// This goes straight to the server, past any proxy or offline setting, so checks see the
        /// server's own state.
        /// </summary>
        protected string Get(string path) => new HttpClient().GetStringAsync(Url + path).Result;

        protected JsonNode Json(string path) => JsonNode.Parse(Get(path));

        protected JsonNode UserInfo(int id) => Json(Key + "getguserinfo&userid=" + id)[0];

        // Taps 获取验证码 and reads the code the server's SMS stand-in prints.
        protected static string GetCode(string mobile)
        {
            // Only output after this mark is searched, so an older code for the same number is
            // never returned.
            int mark = console.ToString().Length;
            Tap("btnVerify");
            string code = null;
            // With no match Groups[1].Value is "", which keeps the wait going.
            Screen.WaitFor(() => (code = Regex.Match(console.ToString().Substring(mark), @"\[SMS to " + mobile + @"\] NorviTix 验证码: (\d+)").Groups[1].Value) != "");
            Assert.NotEqual("", code);
            return code;
        }

        public void Dispose()
        {
            // Requests held by Passing are released so that the proxy can stop.
            Passing.Set();
            network?.StopAsync().Wait();
            network = null;
            server?.StopAsync().Wait();
            // A folder still in use is left behind rather than failing the test.
            try { if (Data != null) Directory.Delete(Data, true); } catch (IOException) { }
        }
    }
}
