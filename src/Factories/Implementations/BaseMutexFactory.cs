/*
 * Hands out one mutex container per entity id, cached in a concurrent dictionary for the factory's
 * lifetime, so equal ids share one lock.
 */
using System.Collections.Concurrent;
using Cyvatra.Libraries.CSharp.MutexContainer.Factories.Interfaces;
using Cyvatra.Libraries.CSharp.MutexContainer.Models;

namespace Cyvatra.Libraries.CSharp.MutexContainer.Factories.Implementations;

internal abstract class BaseMutexFactory<TIdType> : IMutexFactory<TIdType>
{
    private readonly ConcurrentDictionary<TIdType, MutexContainer<TIdType>> mutexs;

    public BaseMutexFactory()
    {
        mutexs = new ConcurrentDictionary<TIdType, MutexContainer<TIdType>>();
    }

    public virtual MutexContainer<TIdType> GetFor(TIdType entityId)
    {
        // A new container is built on every call, but GetOrAdd returns the first container stored
        // for the id.
        var container = new MutexContainer<TIdType>(entityId, _ => { });
        return mutexs.GetOrAdd(entityId, _ => container);
    }
}
