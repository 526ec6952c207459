/*
 * Mutex factory keyed by MongoDB ObjectId, reusing the base per-id container cache.
 */
using MongoDB.Bson;
using Cyvatra.Libraries.CSharp.MutexContainer.Factories.Interfaces;

namespace Cyvatra.Libraries.CSharp.MutexContainer.Factories.Implementations;

internal class MongoMutexFactory : BaseMutexFactory<ObjectId>, IMongoMutexFactory
{
    public MongoMutexFactory()
    {
    }
}
