// Stands in for the NorviTix fleet server's vehicle/ and manage/ pages (cars, boxes, trips, GPS, alarms, the admin's
// test cars, the map pages the web views show) and for the violation service (weizhang/).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace NorviTix.Server
{
    public partial class FleetServer
    {
        string Vehicle(string name, Func<string, string> P)
        {
            switch (name)
            {
                case "getqiche":
                    {
                        var car = Car(P("id"));
                        if (car == null) return Data(null);
                        var r = Str(car);
                        r.Remove("createday");
                        r["brandname"] = S(Find(brands, "brandid", S(car["brandid"]))?["brandname"]);
                        r["seriesname"] = S(Find(series, "seriesid", S(car["seriesid"]))?["seriesname"]);
                        r["stylename"] = S(Find(styles, "styleid", S(car["styleid"]))?["stylename"]);
                        r["imei"] = S(Box(S(car["tboxid"]))?["imei"]);
                        var last = Trips("qicheid", S(car["qicheid"]), "", "").FirstOrDefault();
                        if (last != null)
                        {
                            var p = gps[S(last["xingchengid"])].Last();
                            r["currentlocationx"] = S(p["locationx"]); r["currentlocationy"] = S(p["locationy"]);
                            r["lastactiontime"] = S(last["endtime"]); r["currentspeed"] = "0"; r["currentdirect"] = "0";
                        }
                        return Data(r);
                    }
                case "gettboxinfo":
                    {
                        var box = Box(P("id"));
                        if (box == null) return Data(null);
                        var r = Str(box);
                        r.Remove("faults");
                        var car = CarOfBox(box);
                        r["qicheid"] = S(car?["qicheid"]) ?? "0"; r["chepaino"] = S(car?["chepaino"]);
                        foreach (var kv in Sum(Trips("tboxid", S(box["tboxid"]), DateTime.Today.ToString("yyyy-M-d"), ""))) r[kv.Key] = kv.Value.DeepClone();
                        return Data(r);
                    }
                case "getmobilecartracedata":
                    {
                        var list = Trips("tboxid", P("tboxid"), P("starttime"), P("endtime")).ToList();
                        if (P("lastupdate") == "1") list = list.Take(1).ToList();
                        return Rows(Page(list, P).Select(TripOut), list.Count);
                    }
                case "gettboxxingchengsumdata":
                    return Rows(new[] { Sum(Trips("qicheid", P("qicheid"), P("starttime"), P("endtime"))) }, 1);
                case "getmobilegpsxingcheng":
                    return gps.TryGetValue(P("xingchengid"), out var pts) ? Data(pts.DeepClone(), pts.Count) : Data(null);
                case "gettboxalarmintimedata":
                    {
                        var list = alarms.Select(a => { var r = Str(a); r["chepaino"] = S(Car(S(a["qicheid"]))?["chepaino"]) ?? ""; return r; })
                            .Where(a => (P("tboxid") == "" || S(a["tboxid"]) == P("tboxid"))
                                && S(a["chepaino"]).Contains(P("chepaino"), StringComparison.OrdinalIgnoreCase))
                            .OrderByDescending(a => S(a["alarmtime"])).ToList();
                        return Rows(Page(list, P), list.Count);
                    }
                case "switchtestcar":
                    return Json(new JsonArray(users.Where(u => I(u["userid"]) != 3).Select(u =>
                    {
                        var i = UserInfo(u);
                        return (JsonNode)new JsonObject
                        {
                            ["USER_NAME"] = S(i["USER_NAME"]), ["USER_ID"] = I(i["userid"]), ["imei"] = S(i["imei"]),
                            ["chepaino"] = S(i["chepaino"]), ["qicheid"] = S(i["qicheid"]), ["tboxid"] = S(i["tboxid"])
                        };
                    }).ToArray()));
                case "getuserinfo":
                    {
                        var u = User(P("id"));
                        return Data(u == null ? null : UserInfo(u));
                    }
                case "mobilecarposition":
                    {
                        var car = Car(P("qicheid"));
                        if (car == null) return "<html><body><h3>车辆位置</h3><p>没有登记车辆</p></body></html>";
                        var c = JsonNode.Parse(Vehicle("getqiche", k => k == "id" ? S(car["qicheid"]) : ""))["Data"];
                        return "<html><body><h3>车辆位置 " + S(c["chepaino"]) + "</h3><p>经度 " + S(c["currentlocationx"]) + " 纬度 " + S(c["currentlocationy"])
                            + "</p><p>手机位置 纬度 " + P("Latitude") + " 经度 " + P("Longitude") + "</p></body></html>";
                    }
                case "mobilecartrace":
                    {
                        var t = Find(trips, "xingchengid", P("xingchengid"));
                        if (t == null) return "<html><body><h3>行程轨迹</h3><p>没有这个行程</p></body></html>";
                        var p = gps[S(t["xingchengid"])];
                        var html = "<html><body><h3>行程轨迹 " + S(t["starttime"]).Replace('T', ' ') + " " + S(Car(S(t["qicheid"]))?["chepaino"]) + "</h3><p>里程 "
                            + S(t["licheng"]) + " 公里, " + p.Count + " 个轨迹点, 起点 " + S(p[0]["locationx"]) + "," + S(p[0]["locationy"])
                            + " 终点 " + S(p[p.Count - 1]["locationx"]) + "," + S(p[p.Count - 1]["locationy"]) + "</p>";
                        if (P("isaddmaker") == "1")
                            foreach (var a in alarms.Where(a => S(a["xingchengid"]) == S(t["xingchengid"])))
                                html += "<p>" + S(a["alarmname"]) + " " + S(a["locationx"]) + "," + S(a["locationy"]) + "</p>";
                        return html + "</body></html>";
                    }
            }
            return null;
        }

        JsonNode TripOut(JsonObject t)
        {
            var r = Str(t);
            r["chepaino"] = S(Car(S(t["qicheid"]))?["chepaino"]);
            return r;
        }

        // Trips of a box or car (newest first), optionally those starting in [start, end) (a whole day when end <= start).
        IEnumerable<JsonObject> Trips(string key, string id, string start, string end)
        {
            var list = trips.Where(t => S(t[key]) == id);
            DateTime? from = Date(start), to = Date(end);
            if (from != null)
            {
                var stop = to == null || to <= from ? from.Value.AddDays(1) : to.Value;
                list = list.Where(t => { var s = DateTime.Parse(S(t["starttime"]), Inv); return s >= from && s < stop; });
            }
            return list.OrderByDescending(t => S(t["starttime"]));
        }

        string WeiZhang(string name, Func<string, string> P)
        {
            string WZ(int code, string reason, JsonNode result) =>
                Json(new JsonObject { ["error_code"] = code, ["reason"] = reason, ["result"] = result });
            if (P("key") == "") return WZ(10001, "错误的请求KEY", null);
            if (name == "citys") return WZ(0, "成功", provinces.DeepClone());
            if (name == "hpzl") return WZ(0, "成功", hpzl.DeepClone());
            if (name != "query") return null;

            var prov = provinces.FirstOrDefault(p => p["citys"].AsArray().Any(c => S(c["city_code"]) == P("city")));
            if (prov == null) return WZ(203603, "城市代码错误", null);
            var city = prov["citys"].AsArray().First(c => S(c["city_code"]) == P("city"));
            string hphm = P("hphm").ToUpperInvariant(), hpzlv = P("hpzl") == "" ? "02" : P("hpzl");
            if (hphm.Length < 7) return WZ(203604, "车牌号码错误", null);
            var car = violations.FirstOrDefault(v => S(v["hphm"]) == hphm && S(v["hpzl"]) == hpzlv);
            foreach (var (flag, key, label) in new[] { ("engine", "engineno", "发动机号"), ("classa", "classno", "车架号") })
            {
                if (S(city[flag]) != "1") continue;
                int n = I(city[key]);
                string given = P(key).ToUpperInvariant(), known = S(car?[key]);
                if (given == "") return WZ(203605, "请输入" + label + (n > 0 ? "后" + n + "位" : ""), null);
                if (known != null && (n == 0 ? given != known : given.Length < n || !known.EndsWith(given)))
                    return WZ(203606, label + "错误", null);
            }
            var lists = new JsonArray();
            foreach (var v in car?["lists"]?.AsArray() ?? new JsonArray())
                if (S(v["city"]) == P("city"))
                {
                    var r = Str(v.AsObject());
                    foreach (var k in new[] { "city", "day", "time" }) r.Remove(k);
                    lists.Add(r);
                }
            return WZ(0, "成功", new JsonObject
            {
                ["province"] = S(prov["province"]), ["city"] = S(city["city_name"]), ["hphm"] = hphm, ["hpzl"] = hpzlv, ["lists"] = lists
            });
        }
    }
}
