/*
 * Wraps a supplied HttpClient and exposes it unchanged through the read-only Client property.
 */
using System.Net.Http;

namespace Garmelin.Services
{
    public class PublicClient
    {
        public HttpClient Client { get; }

        public PublicClient(HttpClient httpClient)
        {
            Client = httpClient;
        }
    }
}
