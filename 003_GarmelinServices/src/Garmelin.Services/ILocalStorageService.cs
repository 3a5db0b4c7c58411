/*
 * Declares asynchronous get, set and remove of typed values stored under string keys.
 */
using System.Threading.Tasks;

namespace Garmelin.Services
{
    public interface ILocalStorageService
    {
        Task<T> GetItem<T>(string key);
        Task SetItem<T>(string key, T value);
        Task RemoveItem(string key);
    }
}
