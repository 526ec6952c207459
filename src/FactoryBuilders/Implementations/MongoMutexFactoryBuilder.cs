/*
 * Caches one Mongo mutex factory per Type, so each entity type keeps its own id-to-container map,
 * and both GetFor overloads reach the same cache.
 */
using System.Collections.Concurrent;
using MongoDB.Bson;
using Cyvatra.Libraries.CSharp.MutexContainer.Factories.Implementations;
using Cyvatra.Libraries.CSharp.MutexContainer.Factories.Interfaces;
using Cyvatra.Libraries.CSharp.MutexContainer.FactoryBuilders.Interfaces;

namespace Cyvatra.Libraries.CSharp.MutexContainer.FactoryBuilders.Implementations;

internal class MongoMutexFactoryBuilder : IMongoMutexFactoryBuilder
{
    private readonly ConcurrentDictionary<Type, object> factories;
    private readonly IMongoMutexFactoryBuilder self;

    public MongoMutexFactoryBuilder()
    {
        factories = new ConcurrentDictionary<Type, object>();
        // Explicit interface members can't be called on this directly, so the typed self reference
        // lets the generic overload call GetFor(Type).
        self = this;
    }

    IMutexFactory<ObjectId> IMutexFactoryBuilder<ObjectId>.GetFor(Type type)
    {
        return factories.GetOrAdd(type, _ => new MongoMutexFactory()) as IMongoMutexFactory;
    }

    IMutexFactory<ObjectId> IMutexFactoryBuilder<ObjectId>.GetFor<T>() => self.GetFor(typeof(T));
}
