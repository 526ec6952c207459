/*
 * Marks a builder of mutex factories keyed by MongoDB ObjectId.
 */
using MongoDB.Bson;

namespace Cyvatra.Libraries.CSharp.MutexContainer.FactoryBuilders.Interfaces;

public interface IMongoMutexFactoryBuilder : IMutexFactoryBuilder<ObjectId>
{
}
