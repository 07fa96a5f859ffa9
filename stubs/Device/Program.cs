// The device example: stands in for the phone that runs NorviTix. It launches the MainLauncher activity
// as Android's launcher does, prints the screen, then reads typed touches from standard input until it ends.
using System;
using System.Threading;
using Xamarin.Forms;

namespace NorviTix.Device
{
    public static class Program
    {
        const string Help = "touches: show | tap NAME-OR-TEXT | type NAME TEXT | toggle NAME | pick NAME ITEM | focus NAME"
            + " | answer BUTTON | back | wait TEXT | scan CODE | push TITLE | TEXT | open ID";

        public static void Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Android.App.Launcher.Start();
            Show();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                try
                {
                    Touch(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + (e.InnerException ?? e).Message);
                }
                Show();
            }
        }

        static void Touch(string line)
        {
            var parts = line.Split(' ', 2);
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            var args = rest.Split(' ', 2);
            var second = args.Length > 1 ? args[1] : "";
            switch (parts[0])
            {
                case "show": break;
                case "tap": Screen.Tap(rest); break;
                case "type": Screen.Type(args[0], second); break;
                case "toggle": Screen.Toggle(rest); break;
                case "pick": Screen.Pick(args[0], second); break;
                case "focus": Screen.Focus(rest); break;
                case "answer": Screen.Answer(rest); break;
                case "back": Screen.Back(); break;
                case "wait": Screen.WaitFor(() => Screen.Dump().Contains(rest), 30000); break;
                case "scan": Acr.BarCodes.BarCodes.ScannerCode = rest; break;
                case "push":
                    var push = rest.Split('|', 2);
                    var id = CN.Jpush.Android.Service.PushService.Deliver(push[0].Trim(), push.Length > 1 ? push[1].Trim() : "");
                    Console.WriteLine("pushed notification " + id);
                    break;
                case "open": CN.Jpush.Android.Service.PushService.Open(int.Parse(rest)); break;
                default: Console.WriteLine(Help); break;
            }
        }

        // Prints the screen once the app has settled: the same screen twice in a row, or after 15 s.
        static void Show()
        {
            string last = null, now = Screen.Dump();
            var deadline = DateTime.Now.AddSeconds(15);
            while (now != last && DateTime.Now < deadline)
            {
                Thread.Sleep(1200);
                last = now;
                now = Screen.Dump();
            }
            Console.WriteLine(Screen.Print());
            Console.WriteLine();
        }
    }
}
