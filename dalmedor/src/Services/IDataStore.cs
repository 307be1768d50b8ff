/*
 * Generic asynchronous store keyed by string id. Add, update and delete report success as a bool,
 * and GetItemsAsync takes an optional forced refresh.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace dalmedor.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
