// Stands in for the NorviTix fleet server's open API, v1.ashx?method=...: accounts, boxes and cars, scans,
// scores, push messages and settings, family contacts, the app's version record. Replies are a plain number or JSON, as the app parses them.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace NorviTix.Server
{
    public partial class FleetServer
    {
        static readonly string[] PushFlags = { "bufangflag", "habitflag", "chekuangflag", "pinganflag" };

        string Api(string method, Func<string, string> P)
        {
            var u = User(P("userid"));
            switch (method)
            {
                case "getmask":
                    {
                        if (P("mobil") == "") return "-1";
                        var code = Random.Shared.Next(100000, 1000000).ToString();
                        masks[P("mobil")] = code;
                        Console.WriteLine("[SMS to " + P("mobil") + "] NorviTix 验证码: " + code);
                        return code;
                    }
                case "reg":
                    {
                        if (Mobile(P("Mobil")) != null) return "-1";
                        if (!TakeMask(P("Mobil"), P("Mask")) || P("Password") == "") return "-4";
                        int id = users.Max(x => I(x["userid"])) + 1;
                        users.Add(new JsonObject
                        {
                            ["userid"] = id, ["mobil"] = P("Mobil"), ["password"] = P("Password").ToLowerInvariant(), ["nickname"] = P("Mobil"),
                            ["qicheid"] = 0, ["registrationid"] = P("registrationid"), ["secretflag"] = "0", ["createtime"] = Iso(DateTime.Now)
                        });
                        return id.ToString();
                    }
                case "login":
                    {
                        var m = Mobile(P("mobil"));
                        if (m == null) return "0";
                        return SamePwd(m, P("password")) ? Arr(UserInfo(m)) : "-1";
                    }
                case "getguserinfo":
                    return u == null ? "0" : Arr(UserInfo(u));
                case "updatepasswordbymobil":
                    {
                        var m = Mobile(P("mobil"));
                        if (m == null) return "-1";
                        if (!TakeMask(P("mobil"), P("Mask"))) return "-4";
                        m["password"] = P("password").ToLowerInvariant();
                        return "1";
                    }
                case "updatepassword":
                    if (u == null) return "0";
                    if (!SamePwd(u, P("Oldpassword")) || P("Password") == "") return "-1";
                    u["password"] = P("Password").ToLowerInvariant();
                    return "1";
                case "secretset":
                    if (u == null) return "0";
                    u["secretflag"] = P("Secretflag") == "1" ? "1" : "0";
                    return "1";
                case "updategpushid":
                    if (u == null) return "0";
                    u["registrationid"] = P("registrationid");
                    return "1";

                case "gettboxbyimei":
                    {
                        var box = Find(boxes, "imei", P("imei"));
                        if (box == null) return "0";
                        var car = CarOfBox(box);
                        var r = RegModel(Find(brands, "brandid", S(car?["brandid"])), Find(series, "seriesid", S(car?["seriesid"])), Find(styles, "styleid", S(car?["styleid"])));
                        r["tboxid"] = S(box["tboxid"]); r["imei"] = S(box["imei"]);
                        r["qicheid"] = S(car?["qicheid"]) ?? "0"; r["chepaino"] = S(car?["chepaino"]);
                        return Arr(r);
                    }
                case "gbind":
                case "rebind":
                    return Bind(method == "gbind", P);
                case "updateqicheinfo":
                    {
                        var car = Car(P("Qicheid"));
                        if (car == null || S(car["userid"]) != P("Userid")) return "0";
                        SetCar(car, P);
                        return "1";
                    }
                case "getcarbrand":
                    return Json(new JsonArray(brands.OrderBy(b => S(b["brandnav"])).Select(b => (JsonNode)RegModel(b, null, null)).ToArray()));
                case "getcarseries":
                    return Json(new JsonArray(series.Where(s => S(s["brandid"]) == P("brandid")).OrderBy(s => S(s["seriesnav"]))
                        .Select(s => (JsonNode)RegModel(Find(brands, "brandid", S(s["brandid"])), s, null)).ToArray()));
                case "getcarstyle":
                    return Json(new JsonArray(styles.Where(s => S(s["seriesid"]) == P("seriesid")).Select(st =>
                    {
                        var s = Find(series, "seriesid", S(st["seriesid"]));
                        return (JsonNode)RegModel(Find(brands, "brandid", S(s["brandid"])), s, st);
                    }).ToArray()));

                case "sendcommand":
                    {
                        var box = P("tboxid") == "0" || P("tboxid") == "" ? BoxOfUser(User(P("Userid"))) : Box(P("tboxid"));
                        if (box == null || I(box["online"]) != 1) return "0";
                        // The online box answers at once with the fault codes it reads.
                        var codes = S(box["faults"]) ?? "";
                        int id = commands.Count + 1;
                        commands.Add(new JsonObject
                        {
                            ["controlid"] = id.ToString(), ["tboxid"] = S(box["tboxid"]), ["createtime"] = Iso(DateTime.Now), ["receivecontrol"] = "1",
                            ["obdtype"] = P("commandtype"), ["errornum"] = (codes == "" ? 0 : codes.Split(',').Length).ToString(), ["errorcodeindex"] = codes
                        });
                        return id.ToString();
                    }
                case "getcommandresult":
                    {
                        var cmd = Find(commands, "controlid", P("controlid"));
                        if (cmd == null) return "0";
                        var codes = S(cmd["errorcodeindex"]);
                        if (codes == "") return "1";
                        return Json(new JsonArray(codes.Split(',').Select(c => (JsonNode)new JsonObject { ["code"] = c, ["codedesc"] = S(faults[c]) }).ToArray()));
                    }
                case "getcommandhistory":
                    {
                        if (Box(P("tboxid")) == null) return "0";
                        var list = commands.Where(c => S(c["tboxid"]) == P("tboxid")).Reverse().ToList();
                        int row = (Math.Max(1, I(P("Page"))) - 1) * I(P("Pagesize"));
                        return Rows(Page(list, P).Select(c => { var r = Str(c); r["ROWSTAT"] = (++row).ToString(); return r; }), list.Count);
                    }
                case "tboxscorebytboxid":
                    {
                        var sc = Find(scores, "tboxid", P("tboxid"));
                        if (sc == null) return "0";
                        // The figures come from the box's trips; the four scores are the seed's.
                        var r = Str(sc);
                        var ts = Trips("tboxid", P("tboxid"), "", "").ToList();
                        double T(string k) => ts.Sum(t => D(t[k]));
                        double km = T("licheng"), sec = T("xingshitime");
                        double Per100(double v) => km == 0 ? 0 : v * 100 / km;
                        r["collectdate"] = DateTime.Today.ToString("yyyy-MM-dd"); r["collectnum"] = ts.Count.ToString();
                        r["licheng"] = F(km); r["penyou"] = F(T("penyou")); r["youhao100"] = F(Per100(T("penyou")));
                        r["avgspeed"] = F(sec == 0 ? 0 : km * 3600 / sec);
                        foreach (var k in new[] { "xingshitime", "rechetime", "daisutime" }) r[k] = T(k).ToString(Inv);
                        r["reche100"] = Math.Round(Per100(T("rechetime"))).ToString(Inv); r["daisu100"] = Math.Round(Per100(T("daisutime"))).ToString(Inv);
                        for (int e = 1; e < Events.Length; e++)
                            if (EventPer100[e] != null) r[EventPer100[e]] = F(Per100(T(Events[e])));
                        return Arr(r);
                    }

                case "userpushmessageget":
                    {
                        if (u == null) return "0";
                        var list = pushes.Where(m => S(m["userid"]) == P("userid")
                            && (I(P("messagetype")) == 0 || S(m["messagetype"]) == P("messagetype"))
                            && (P("Readstatus") == "" || (S(m["readstatus"]) ?? "0") == P("Readstatus")))
                            .OrderByDescending(m => S(m["createtime"])).ToList();
                        return Rows(Page(list, P).Select(m =>
                        {
                            var r = Str(m);
                            r["registrationid"] = S(u["registrationid"]); r["messageid"] = S(m["pushid"]);
                            r["pushtype"] = "1"; r["responsecode"] = "0"; r["readstatus"] = S(m["readstatus"]) ?? "0";
                            foreach (var k in new[] { "day", "time" }) r.Remove(k);
                            return r;
                        }), list.Count);
                    }
                case "deleteuserpushmessage":
                    return pushes.Remove(Find(pushes, "pushid", P("pushid"))) ? "1" : "0";
                case "getpushsetting":
                    if (u == null) return "0";
                    var set = new JsonObject();
                    foreach (var f in PushFlags) set[f] = S(u[f]) ?? "0";
                    return Arr(set);
                case "pushsetting":
                    {
                        int type = I(P("type"));
                        if (u == null || type < 1 || type > 4) return "0";
                        u[PushFlags[type - 1]] = P("value") == "1" ? "1" : "0";
                        return "1";
                    }

                case "getautoupdate":
                    return P("appid") == "" || P("appid") == S(autoupdate["appid"]) ? Arr(autoupdate.DeepClone()) : "0";

                case "getpinganfamily":
                    {
                        var list = family.Where(f => S(f["userid"]) == P("userid")).ToList();
                        return list.Count == 0 ? "0" : Json(new JsonArray(list.Select(f => (JsonNode)f.DeepClone()).ToArray()));
                    }
                case "pinganfamilyi":
                    if (u == null || P("nickname") == "") return "0";
                    var kin = new JsonObject { ["kinid"] = (family.Select(f => I(f["kinid"])).DefaultIfEmpty(0).Max() + 1).ToString(), ["userid"] = P("userid"), ["createtime"] = Iso(DateTime.Now) };
                    family.Add(SetKin(kin, P));
                    return "1";
                case "pinganfamilyu":
                case "pinganfamilyd":
                    {
                        var f = family.FirstOrDefault(x => S(x["kinid"]) == P("kinid") && S(x["userid"]) == P("userid"));
                        if (f == null) return "0";
                        if (method == "pinganfamilyd") family.Remove(f); else SetKin(f, P);
                        return "1";
                    }
            }
            return "-1";
        }

        bool TakeMask(string mobil, string mask)
        {
            if (mask == "" || !masks.TryGetValue(mobil, out var code) || code != mask) return false;
            masks.Remove(mobil);
            return true;
        }

        static bool SamePwd(JsonObject u, string md5) => string.Equals(S(u["password"]), md5, StringComparison.OrdinalIgnoreCase);

        static JsonObject SetKin(JsonObject f, Func<string, string> P)
        {
            f["nickname"] = P("nickname"); f["mobil1"] = P("mobil1"); f["mobil2"] = P("mobil2");
            return f;
        }

        JsonObject UserInfo(JsonObject u)
        {
            var car = CarOfUser(u);
            var box = Box(S(car?["tboxid"]));
            int id = I(u["userid"]);
            return new JsonObject
            {
                ["USER_ID"] = id, ["userid"] = id, ["USER_NAME"] = S(u["mobil"]), ["mobil"] = S(u["mobil"]), ["USER_NAME_EN"] = S(u["nickname"]),
                ["ROLE_ID"] = id == 3 ? 1 : 2, ["ROLE_NAME"] = id == 3 ? "超级用户" : "车主", ["CREATE_DATE"] = S(u["createtime"]),
                ["companyid"] = I(u["companyid"]) == 0 ? null : I(u["companyid"]), ["companyname"] = S(u["companyname"]),
                ["registrationid"] = S(u["registrationid"]), ["secretflag"] = S(u["secretflag"]),
                ["qicheid"] = S(car?["qicheid"]) ?? "0", ["tboxid"] = S(box?["tboxid"]) ?? "0", ["imei"] = S(box?["imei"]) ?? "0",
                ["tboxtype"] = S(box?["tboxtype"]), ["mcuid"] = S(box?["mcuid"]), ["chepaino"] = S(car?["chepaino"]), ["vin"] = S(car?["vin"]),
                ["carbrandid"] = S(car?["brandid"]), ["carseriesid"] = S(car?["seriesid"]), ["carstyleid"] = S(car?["styleid"])
            };
        }

        static JsonObject RegModel(JsonObject b, JsonObject s, JsonObject st) => new JsonObject
        {
            ["brandid"] = S(b?["brandid"]), ["brandname"] = S(b?["brandname"]), ["brandnav"] = S(b?["brandnav"]),
            ["seriesid"] = S(s?["seriesid"]), ["seriesname"] = S(s?["seriesname"]), ["seriesnav"] = S(s?["seriesnav"]),
            ["styleid"] = S(st?["styleid"]), ["stylename"] = S(st?["stylename"])
        };

        static void SetCar(JsonObject car, Func<string, string> P)
        {
            foreach (var k in new[] { "Chepaino", "brandid", "seriesid", "styleid" })
                if (P(k) != "") car[k.ToLowerInvariant()] = P(k).ToUpperInvariant();
        }

        // Gbind (register car + bind box) and Rebind (bind another box to the user's car): 1 done, 0 no such user,
        // -1 no such box / bad IMEI, -2 the box belongs to another user's car.
        string Bind(bool gbind, Func<string, string> P)
        {
            var u = User(P("Userid"));
            if (u == null) return "0";
            var box = Find(boxes, "imei", P("IMEI")) ?? (gbind ? Box(P("tboxid")) : null);
            if (box == null) return "-1";
            int uid = I(u["userid"]);
            bool Free(JsonObject c) => c != null && (I(c["userid"]) == 0 || I(c["userid"]) == uid);
            var held = CarOfBox(box);
            if (held != null && !Free(held)) return "-2";
            var car = Car(P("qicheid"));
            if (!Free(car)) car = CarOfUser(u) ?? held;
            if (car == null)
            {
                car = new JsonObject { ["qicheid"] = cars.Max(c => I(c["qicheid"])) + 1, ["createtime"] = Iso(DateTime.Now), ["ownercompanyid"] = "0" };
                cars.Add(car);
            }
            var old = CarOfUser(u);
            if (old != null && old != car) old["userid"] = 0;
            if (held != null && held != car) held["tboxid"] = 0;
            car["tboxid"] = I(box["tboxid"]); car["userid"] = uid;
            if (gbind) SetCar(car, P);
            u["qicheid"] = I(car["qicheid"]);
            return "1";
        }
    }
}
