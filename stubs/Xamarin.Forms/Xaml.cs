// Stand-in for Xamarin.Forms.Xaml: loads a view's embedded XAML into real objects at run time
// (elements, attributes, attached properties, property elements, events, {Binding}, DataTemplate,
// clr-namespace elements) and the value conversions it needs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
    }

    public static class Extensions
    {
        // Loads the XAML embedded under "<x:Class>.xaml" into view (the generated InitializeComponent calls this).
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            // Only a manifest resource named after the calling type's full name plus .xaml is
            // tried. Xamarin.Forms locates the resource through the assembly's XamlResourceId
            // attributes, which may give it a different name.
            var name = callingType.FullName + ".xaml";
            using (var s = callingType.Assembly.GetManifestResourceStream(name) ?? throw new XamlParseException("No embedded XAML " + name))
            {
                var doc = XDocument.Load(s, LoadOptions.SetLineInfo);
                new Loader(view, callingType.Assembly).Fill(view, doc.Root);
            }
            return view;
        }
    }

    sealed class Loader
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        readonly object root;
        readonly Assembly home;
        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public Loader(object root, Assembly home) { this.root = root; this.home = home; }

        static XamlParseException Error(XObject at, string message)
        {
            var li = (IXmlLineInfo)at;
            return new XamlParseException($"XAML line {li.LineNumber}: {message}");
        }

        public void Fill(object o, XElement x)
        {
            if (o is Element e && e.NameScope == null) e.NameScope = names;
            foreach (var a in x.Attributes())
            {
                if (a.IsNamespaceDeclaration) continue;
                // Of the x: attributes, only Name has an effect; x:Key, x:DataType and the rest
                // are skipped silently. In Xamarin.Forms, x:Key keys resources and x:DataType
                // types compiled bindings.
                if (a.Name.Namespace == X)
                {
                    if (a.Name.LocalName == "Name") { names[a.Value] = o; if (o is Element n) n.StyleId = a.Value; }
                    continue;
                }
                if (a.Name.Namespace != XNamespace.None) continue;
                SetMember(o, a.Name.LocalName, a.Value, a);
            }
            foreach (var node in x.Nodes())
            {
                if (node is XElement c)
                {
                    if (c.Name.LocalName.Contains('.')) PropertyElement(o, c);
                    else AddContent(o, Create(c), c);
                }
                else if (node is XText t && t.Value.Trim() != "") AddContent(o, t.Value.Trim(), t);
            }
        }

        object Create(XElement x)
        {
            var local = x.Name.LocalName;
            if (x.Name.Namespace == X)
            {
                if (local == "Null") return null;
                var t = XType(local) ?? throw Error(x, "unknown x:" + local);
                return Values.FromString(x.Value, t);
            }
            var type = ResolveType(x.Name, x);
            if (type == typeof(DataTemplate))
            {
                var content = x.Elements().First();
                return new DataTemplate(() => new Loader(root, home).Create(content));
            }
            var o = Activator.CreateInstance(type);
            Fill(o, x);
            return o;
        }

        /// <summary>
        /// Only four x: primitives are known. Others that XAML 2009 defines and Xamarin.Forms
        /// accepts, such as x:Int64, x:Single or x:Char, fail here with "unknown x:".
        /// </summary>
        static Type XType(string name)
            => name == "String" ? typeof(string) : name == "Int32" ? typeof(int) : name == "Double" ? typeof(double) : name == "Boolean" ? typeof(bool) : null;

        Type ResolveType(XName name, XObject at)
        {
            var ns = name.NamespaceName;
            if (name.Namespace == X) return XType(name.LocalName) ?? throw Error(at, "unknown x:" + name.LocalName);
            string full;
            // The assembly= part of a clr-namespace is dropped. The full name is looked up in the
            // Xamarin.Forms assembly first, then the home assembly, the loaded assemblies and the
            // home's references, so the first match wins rather than the named assembly. Any other
            // xmlns is treated as Xamarin.Forms.
            if (ns.StartsWith("clr-namespace:"))
                full = ns.Substring("clr-namespace:".Length).Split(';')[0] + "." + name.LocalName;
            else
                full = "Xamarin.Forms." + name.LocalName;
            var t = typeof(Element).Assembly.GetType(full);
            if (t != null) return t;
            var asms = AppDomain.CurrentDomain.GetAssemblies().ToList();
            foreach (var r in home.GetReferencedAssemblies())
                try { asms.Add(Assembly.Load(r)); } catch (Exception) { }
            asms.Insert(0, home);
            foreach (var a in asms)
                if ((t = a.GetType(full)) != null) return t;
            throw Error(at, "unknown type " + full);
        }

        static PropertyInfo Prop(object o, string name) => BindingExpression.FindProperty(o.GetType(), name);

        void SetMember(object o, string name, string value, XObject at)
        {
            var dot = name.IndexOf('.');
            if (dot > 0)
            {
                var ownerName = name.Substring(0, dot);
                var member = name.Substring(dot + 1);
                if (!IsOfType(o, ownerName) || Prop(o, member) == null)
                {
                    var owner = ResolveType(((XAttribute)at).Parent.GetDefaultNamespace() + ownerName, at);
                    var setter = owner.GetMethod("Set" + member, BindingFlags.Public | BindingFlags.Static) ?? throw Error(at, "no attached property " + name);
                    var pt = setter.GetParameters()[1].ParameterType;
                    setter.Invoke(null, new[] { o, IsMarkup(value) ? Markup(value, pt, at) : Values.FromString(value, pt) });
                    return;
                }
                name = member;
            }
            var ev = o.GetType().GetEvent(name);
            if (ev != null)
            {
                var m = root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?? throw Error(at, $"no handler {value} on {root.GetType().Name}");
                ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, root, m));
                return;
            }
            var p = Prop(o, name) ?? throw Error(at, $"{o.GetType().Name} has no property {name}");
            if (IsMarkup(value))
            {
                if (value.StartsWith("{Binding") && !typeof(BindingBase).IsAssignableFrom(p.PropertyType))
                {
                    if (!(o is BindableObject b)) throw Error(at, "binding on " + o.GetType().Name);
                    b.SetBinding(p.Name, (Binding)Markup(value, typeof(BindingBase), at));
                    return;
                }
                p.SetValue(o, Values.Convert(Markup(value, p.PropertyType, at), p.PropertyType));
                return;
            }
            try { p.SetValue(o, Values.FromString(value, p.PropertyType)); }
            catch (Exception ex) when (!(ex is XamlParseException)) { throw Error(at, $"{name}=\"{value}\": {ex.Message}"); }
        }

        static bool IsOfType(object o, string typeName)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType) if (t.Name == typeName) return true;
            return false;
        }

        /// <summary>
        /// A value starting with {} is not treated as markup, but the {} escape stays in the text
        /// passed on, so {}{0} arrives as {}{0}. Xamarin.Forms strips the escape and passes {0}.
        /// </summary>
        static bool IsMarkup(string v) => v.StartsWith("{") && !v.StartsWith("{}");

        // {Binding ...}, {x:Null}
        object Markup(string text, Type target, XObject at)
        {
            text = text.Trim();
            var body = text.Substring(1, text.Length - 2).Trim();
            var sp = body.IndexOfAny(new[] { ' ', ',' });
            var kind = sp < 0 ? body : body.Substring(0, sp);
            var rest = sp < 0 ? "" : body.Substring(sp).Trim().TrimStart(',').Trim();
            var args = SplitArgs(rest);
            switch (kind)
            {
                case "Binding":
                    var b = new Binding();
                    foreach (var arg in args)
                    {
                        var eq = arg.IndexOf('=');
                        if (eq < 0) { b.Path = arg; continue; }
                        var k = arg.Substring(0, eq).Trim();
                        var v = arg.Substring(eq + 1).Trim().Trim('\'');
                        switch (k)
                        {
                            case "Path": b.Path = v; break;
                            case "Mode": b.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), v); break;
                            // Only Path and Mode are read; Converter, StringFormat, Source and the
                            // other Binding parts that Xamarin.Forms supports throw here.
                            default: throw Error(at, "unknown Binding part " + k);
                        }
                    }
                    return b;
                case "x:Null": return null;
                // Any other markup extension throws, including StaticResource, DynamicResource and
                // x:Static, which Xamarin.Forms provides.
                default: throw Error(at, "unsupported markup " + text);
            }
        }

        static List<string> SplitArgs(string s)
        {
            var list = new List<string>();
            int depth = 0, start = 0;
            bool quote = false;
            for (int i = 0; i < s.Length; i++)
            {
                var c = s[i];
                if (c == '\'') quote = !quote;
                else if (!quote && c == '{') depth++;
                else if (!quote && c == '}') depth--;
                else if (!quote && depth == 0 && c == ',') { list.Add(s.Substring(start, i - start).Trim()); start = i + 1; }
            }
            if (s.Trim() != "") list.Add(s.Substring(start).Trim());
            return list;
        }

        void PropertyElement(object o, XElement c)
        {
            var ownerName = c.Name.LocalName.Substring(0, c.Name.LocalName.LastIndexOf('.'));
            var name = c.Name.LocalName.Substring(ownerName.Length + 1);
            var p = Prop(o, name);
            var children = c.Elements().Select(Create).ToList();
            if (p == null || !IsOfType(o, ownerName))
            {
                var value = children.Count > 0 ? children[0] : c.Value;
                var owner = ResolveType(c.Name.Namespace + ownerName, c);
                var setter = owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static) ?? throw Error(c, "no property " + c.Name.LocalName);
                var pt = setter.GetParameters()[1].ParameterType;
                setter.Invoke(null, new[] { o, value is string s ? Values.FromString(s, pt) : value });
                return;
            }
            if (!c.HasElements)
            {
                var v = c.Value.Trim();
                p.SetValue(o, IsMarkup(v) ? Values.Convert(Markup(v, p.PropertyType, c), p.PropertyType) : Values.FromString(v, p.PropertyType));
                return;
            }
            SetOrAdd(o, p, children, c);
        }

        void AddContent(object o, object value, XObject at)
        {
            var cp = o.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
            if (cp != null)
            {
                var p = Prop(o, cp.Name);
                if (value is string s && p.PropertyType != typeof(string) && !typeof(IEnumerable).IsAssignableFrom(p.PropertyType)) value = Values.FromString(s, p.PropertyType);
                SetOrAdd(o, p, new List<object> { value }, at);
            }
            else if (!AddTo(o, value)) throw Error(at, o.GetType().Name + " takes no content");
        }

        void SetOrAdd(object o, PropertyInfo p, List<object> values, XObject at)
        {
            if (values.Count == 1 && p.CanWrite && (values[0] == null || p.PropertyType.IsInstanceOfType(values[0])))
            {
                p.SetValue(o, values[0]);
                return;
            }
            if (values.Count == 1 && p.CanWrite && (values[0] is string || p.PropertyType.IsValueType))
            {
                p.SetValue(o, Values.Convert(values[0], p.PropertyType));
                return;
            }
            var list = p.GetValue(o);
            foreach (var v in values)
            {
                if (list == null || !AddTo(list, v)) throw Error(at, $"cannot put {v?.GetType().Name} into {o.GetType().Name}.{p.Name}");
            }
        }

        static bool AddTo(object collection, object item)
        {
            if (collection is IList l) { l.Add(item); return true; }
            var add = collection.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && (item == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(item)));
            if (add == null) return false;
            add.Invoke(collection, new[] { item });
            return true;
        }
    }
}

namespace Xamarin.Forms
{
    // Conversions of XAML text and bound values to a property's type.
    static class Values
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static object Convert(object v, Type t)
        {
            if (v == null) return t.IsValueType && Nullable.GetUnderlyingType(t) == null ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(v)) return v;
            if (t == typeof(string)) return v.ToString();
            if (v is string s) return FromString(s, t);
            var u = Nullable.GetUnderlyingType(t) ?? t;
            var op = Implicit(u, v.GetType());
            if (op != null) return op.Invoke(null, new[] { v });
            if (u.IsEnum) return Enum.ToObject(u, v);
            return System.Convert.ChangeType(v, u, Inv);
        }

        static MethodInfo Implicit(Type to, Type from)
            => to.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(from.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType) && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));

        static double[] Numbers(string s)
            => s.Split(',').Select(p => p.Trim() == "AutoSize" ? -1 : double.Parse(p, Inv)).ToArray();

        public static object FromString(string s, Type t)
        {
            if (t == typeof(string) || t == typeof(object)) return s;
            t = Nullable.GetUnderlyingType(t) ?? t;
            s = s.Trim();
            if (t.IsEnum) return Enum.Parse(t, s.Replace('|', ','), true);
            if (t == typeof(bool)) return bool.Parse(s);
            // Any double property accepts a NamedSize name, and the size is always resolved as for
            // a Label. In Xamarin.Forms, named sizes are converted only for font-size properties,
            // using the element's own type.
            if (t == typeof(double) && !double.TryParse(s, NumberStyles.Float, Inv, out _))
                return Device.GetNamedSize((NamedSize)Enum.Parse(typeof(NamedSize), s), typeof(Label));
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(s, t, Inv);
            if (t == typeof(DateTime)) return DateTime.Parse(s, Inv);
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, Inv);
            if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (t == typeof(Color))
            {
                if (s.StartsWith("#")) return Color.FromHex(s);
                var f = typeof(Color).GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                return f != null ? f.GetValue(null) : throw new FormatException("unknown color " + s);
            }
            if (t == typeof(LayoutOptions) || t == typeof(Keyboard))
            {
                var f = (MemberInfo)t.GetField(s, BindingFlags.Public | BindingFlags.Static) ?? t.GetProperty(s, BindingFlags.Public | BindingFlags.Static);
                return f is FieldInfo fi ? fi.GetValue(null) : ((PropertyInfo)f ?? throw new FormatException("unknown " + t.Name + " " + s)).GetValue(null);
            }
            if (t == typeof(Thickness))
            {
                var n = Numbers(s);
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (t == typeof(Rectangle)) { var n = Numbers(s); return new Rectangle(n[0], n[1], n[2], n[3]); }
            if (t == typeof(GridLength))
            {
                if (s == "Auto") return GridLength.Auto;
                if (s.EndsWith("*")) return new GridLength(s == "*" ? 1 : double.Parse(s.TrimEnd('*'), Inv), GridUnitType.Star);
                return new GridLength(double.Parse(s, Inv));
            }
            var op = Implicit(t, typeof(string));
            if (op != null) return op.Invoke(null, new object[] { s });
            throw new FormatException($"cannot convert \"{s}\" to {t.Name}");
        }
    }
}
