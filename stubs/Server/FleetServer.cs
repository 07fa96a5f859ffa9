// Stands in for the NorviTix fleet server (v1.ashx?method=..., vehicle/..., manage/...) and the violation
// service (weizhang/...): an in-memory store loaded from seed.json on each start, routed by path and method only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace NorviTix.Server
{
    public partial class FleetServer
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            var app = Start(port);
            Console.WriteLine("NorviTix fleet server on http://127.0.0.1:" + port);
            app.WaitForShutdown();
        }

        public static WebApplication Start(int port, Action<JsonObject> editSeed = null)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            var app = builder.Build();
            app.Run(new FleetServer(editSeed).Handle);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly JsonSerializerOptions Opts = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly string[] Events = { null, "jishache", "jijiayou", "jizhuanwan", "chaosualarm", "pinfanbiandao", "pengzhuang" };
        static readonly string[] EventNames = { null, "急刹车", "急加油", "急转弯", "超速", "频繁变道", "碰撞" };
        // The eventtype a GPS point carries (the app reads 10, 11, 17 and 30; the other two keep the seed's numbers),
        // and each event's figure per 100 km in a box's scores.
        static readonly int[] EventCodes = { 0, 10, 11, 17, 30, 5, 6 };
        static readonly string[] EventPer100 = { null, "jishache100", "jijiayou100", "wandaojiasu100", "chaosu100", "pinfanbiandao100", null };

        List<JsonObject> users, boxes, cars, brands, series, styles, trips, scores, pushes, violations;
        List<JsonObject> commands = new List<JsonObject>(), family = new List<JsonObject>(), alarms = new List<JsonObject>();
        JsonObject faults, autoupdate;
        JsonArray provinces, hpzl;
        Dictionary<string, JsonArray> gps = new Dictionary<string, JsonArray>();
        Dictionary<string, string> masks = new Dictionary<string, string>();

        FleetServer(Action<JsonObject> editSeed)
        {
            JsonObject seed;
            using (var s = typeof(FleetServer).Assembly.GetManifestResourceStream("seed.json"))
                seed = JsonNode.Parse(s).AsObject();
            editSeed?.Invoke(seed);
            List<JsonObject> L(string k) => seed[k].AsArray().Select(n => n.AsObject()).ToList();
            users = L("users"); boxes = L("boxes"); cars = L("cars"); brands = L("brands"); series = L("series"); styles = L("styles");
            trips = L("trips"); scores = L("scores"); pushes = L("pushes"); violations = L("violations");
            faults = seed["faults"].AsObject(); autoupdate = seed["autoupdate"].AsObject();
            provinces = seed["provinces"].AsArray(); hpzl = seed["hpzl"].AsArray();
            foreach (var o in users.Concat(cars)) o["createtime"] = Iso(DateTime.Today.AddDays(I(o["createday"])).AddHours(10));
            foreach (var p in pushes) p["createtime"] = Iso(When(p));
            foreach (var v in violations) foreach (var i in v["lists"].AsArray()) i["date"] = When(i.AsObject()).ToString("yyyy-MM-dd HH:mm:ss");
            foreach (var t in trips) LoadTrip(t);
        }

        // A trip's day offset and time resolve against today; its GPS string becomes points; events are counted and listed as alarms.
        void LoadTrip(JsonObject t)
        {
            var start = When(t);
            int sec = I(t["xingshitime"]);
            string id = S(t["xingchengid"]);
            t["tboxxingchengid"] = id; t["xingchengstatus"] = "2";
            t["starttime"] = Iso(start); t["endtime"] = Iso(start.AddSeconds(sec)); t["createtime"] = Iso(start.AddSeconds(sec));
            t["dashboardlicheng"] = S(t["licheng"]);
            var sp = S(t["speeds"]).Split(',');
            for (int i = 0; i < 5; i++) t["speed" + (i + 1)] = sp[i];
            var counts = new int[Events.Length];
            var pts = new JsonArray();
            var raw = S(t["gps"]).Split(';');
            for (int i = 0; i < raw.Length; i++)
            {
                var a = raw[i].Split(',');
                int e = a.Length > 2 ? int.Parse(a[2]) : 0;
                pts.Add(new JsonObject { ["locationx"] = a[0], ["locationy"] = a[1], ["eventtype"] = EventCodes[e] });
                if (e <= 0) continue;
                counts[e]++;
                alarms.Add(new JsonObject
                {
                    ["alarmid"] = alarms.Count + 1, ["tboxid"] = S(t["tboxid"]), ["qicheid"] = S(t["qicheid"]), ["xingchengid"] = id,
                    ["alarmtype"] = e.ToString(), ["alarmname"] = EventNames[e], ["alarmtime"] = Iso(start.AddSeconds(sec * i / (raw.Length - 1))),
                    ["locationx"] = a[0], ["locationy"] = a[1]
                });
            }
            for (int e = 1; e < Events.Length; e++) t[Events[e]] = counts[e];
            gps[id] = pts;
            foreach (var k in new[] { "gps", "speeds", "day", "time" }) t.Remove(k);
        }

        async Task Handle(HttpContext ctx)
        {
            var q = ctx.Request.Query;
            string P(string k) => q[k].ToString().Trim();
            string path = ctx.Request.Path.Value.TrimEnd('/').ToLowerInvariant();
            string name = path.Substring(path.LastIndexOf('/') + 1);
            string reply;
            lock (this)
            {
                if (name == "v1.ashx") reply = Api(P("method").ToLowerInvariant(), P);
                else if (path.Contains("/weizhang/")) reply = WeiZhang(name, P);
                else if (path.Contains("/reflow/")) reply = "<html><body><h3>米宝社区</h3><p>车友圈 " + name + "</p></body></html>";
                else reply = Vehicle(name, P);
            }
            if (reply == null) { ctx.Response.StatusCode = 404; reply = "-1"; }
            char c = reply.Length > 0 ? reply[0] : ' ';
            ctx.Response.ContentType = (c == '[' || c == '{' ? "application/json" : c == '<' ? "text/html" : "text/plain") + "; charset=utf-8";
            await ctx.Response.WriteAsync(reply, Encoding.UTF8);
        }

        // ---- helpers ----
        static string S(JsonNode n) => n == null ? null : n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
        static int I(JsonNode n) => int.TryParse(S(n), out int i) ? i : 0;
        static int I(string s) => int.TryParse(s, out int i) ? i : 0;
        static double D(JsonNode n) => double.Parse(S(n), Inv);
        static string F(double d) => Math.Round(d, 2).ToString(Inv);
        static string Iso(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss", Inv);
        // A seed time: day offset from today plus time of day; today's times are scaled into the hours already past.
        static DateTime When(JsonObject o)
        {
            var time = TimeSpan.Parse(S(o["time"]), Inv);
            if (I(o["day"]) == 0) time *= DateTime.Now.TimeOfDay / TimeSpan.FromDays(1);
            return DateTime.Today.AddDays(I(o["day"])).Add(time);
        }
        static string Json(JsonNode n) => n.ToJsonString(Opts);
        static string Arr(params JsonNode[] items) => Json(new JsonArray(items));
        static string Rows(IEnumerable<JsonNode> rows, int total) => Json(new JsonObject { ["rows"] = new JsonArray(rows.ToArray()), ["Data"] = null, ["total"] = total });
        static string Data(JsonNode data, int total = 1) => Json(new JsonObject { ["rows"] = null, ["Data"] = data, ["total"] = data == null ? 0 : total });

        // A copy with every value as a string (the app's models hold strings).
        static JsonObject Str(JsonObject o)
        {
            var r = new JsonObject();
            foreach (var kv in o) r[kv.Key] = kv.Value is JsonValue ? S(kv.Value) : kv.Value?.DeepClone();
            return r;
        }

        static IEnumerable<JsonObject> Page(IEnumerable<JsonObject> list, Func<string, string> P)
        {
            int size = I(P("Pagesize")), page = Math.Max(1, I(P("Page")));
            return size > 0 ? list.Skip((page - 1) * size).Take(size) : list;
        }

        static JsonObject Find(List<JsonObject> list, string key, string value) =>
            string.IsNullOrEmpty(value) ? null : list.FirstOrDefault(o => S(o[key]) == value);

        JsonObject User(string id) => Find(users, "userid", id);
        JsonObject Mobile(string mobil) => Find(users, "mobil", mobil);
        JsonObject Car(string id) => Find(cars, "qicheid", id);
        JsonObject Box(string id) => Find(boxes, "tboxid", id);
        JsonObject CarOfBox(JsonObject box) => box == null ? null : cars.FirstOrDefault(c => S(c["tboxid"]) == S(box["tboxid"]));
        JsonObject CarOfUser(JsonObject u) => u == null ? null : Car(S(u["qicheid"]));
        JsonObject BoxOfUser(JsonObject u) => Box(S(CarOfUser(u)?["tboxid"]));

        DateTime? Date(string s) => DateTime.TryParse(s, Inv, DateTimeStyles.None, out var d) ? d : (DateTime?)null;

        static JsonObject Sum(IEnumerable<JsonObject> ts)
        {
            var l = ts.ToList();
            string T(string k) => F(l.Sum(t => D(t[k])));
            var o = new JsonObject
            {
                ["totallicheng"] = T("licheng"), ["totalxingshilicheng"] = T("licheng"), ["totalpenyou"] = T("penyou"),
                ["totalxingshitime"] = T("xingshitime"), ["totalrechetime"] = T("rechetime"), ["totaldaisutime"] = T("daisutime")
            };
            for (int i = 1; i <= 5; i++) o["totalspeed" + i] = T("speed" + i);
            return o;
        }
    }
}
