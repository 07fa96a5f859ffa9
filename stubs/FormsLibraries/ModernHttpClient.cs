// Stand-in for ModernHttpClient.NativeMessageHandler: a plain HttpClientHandler that sends every request to
// NORVITIX_SERVER (scheme, host and port replaced; path and query kept) when that variable is set.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var server = Environment.GetEnvironmentVariable("NORVITIX_SERVER");
            if (!string.IsNullOrEmpty(server) && request.RequestUri != null && request.RequestUri.IsAbsoluteUri)
            {
                var s = new Uri(server);
                request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = s.Scheme, Host = s.Host, Port = s.Port }.Uri;
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
