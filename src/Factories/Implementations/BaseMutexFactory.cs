using System.Collections.Concurrent;
using Cyvatra.Libraries.CSharp.MutexContainer.Factories.Interfaces;
using Cyvatra.Libraries.CSharp.MutexContainer.Models;

namespace Cyvatra.Libraries.CSharp.MutexContainer.Factories.Implementations;

internal abstract class BaseMutexFactory<TIdType> : IMutexFactory<TIdType>
{
    private readonly ConcurrentDictionary<TIdType, Models.MutexContainer<TIdType>> mutexs;

    public BaseMutexFactory()
    {
        mutexs = new ConcurrentDictionary<TIdType, Models.MutexContainer<TIdType>>();
    }

    public virtual Models.MutexContainer<TIdType> GetFor(TIdType entityId)
    {
        // A new container is built on every call, but GetOrAdd keeps only the first one stored for
        // an ID. Every caller for that ID therefore gets the same lock.
        var container = new Models.MutexContainer<TIdType>(entityId, _ => { });
        return mutexs.GetOrAdd(entityId, _ => container);
    }
}
