/*
 * Declares asynchronous GET, POST and PUT calls by URI, each yielding a result typed as T.
 */
using System.Threading.Tasks;

namespace Garmelin.Services
{
    public interface IHttpService
    {
        Task<T> Get<T>(string uri);
        Task<T> Post<T>(string uri, object value);
        Task<T> Put<T>(string uri, object value);
    }
}
