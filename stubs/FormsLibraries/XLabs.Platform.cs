// Stand-in for the XLabs interfaces the Android parts implement: Platform.Device, Platform.Services(.Geolocation),
// Platform.Mvvm, Caching, Serialization; and the namespaces XLabs.Forms and XLabs.Enums that the code names.
using System.Threading;
using System.Threading.Tasks;

namespace XLabs.Platform.Device
{
    public interface IDisplay
    {
        int Height { get; }
        int Width { get; }
    }

    /// <summary>
    /// IDevice carries only Id and Display in this stub, while the XLabs interface also declares
    /// members such as Name, Manufacturer and FirmwareVersion.
    /// </summary>
    public interface IDevice
    {
        string Id { get; }
        IDisplay Display { get; }
    }
}

namespace XLabs.Platform.Services
{
    public interface ISecureStorage { }
}

namespace XLabs.Platform.Services.Geolocation
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        Task<Position> GetPositionAsync(int timeout, CancellationToken cancelToken, bool includeHeading = false);
    }
}

namespace XLabs.Platform.Mvvm
{
    public interface IXFormsApp { }

    public interface IXFormsApp<T> : IXFormsApp
    {
        T AppContext { get; set; }
    }
}

namespace XLabs.Caching
{
    public interface ISimpleCache { }
}

namespace XLabs.Serialization
{
    public interface IJsonSerializer { }
}

namespace XLabs.Forms
{
    static class NamespaceMarker { }
}

namespace XLabs.Enums
{
    static class NamespaceMarker { }
}
