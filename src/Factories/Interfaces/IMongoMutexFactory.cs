/*
 * Marks a mutex factory whose record ids are MongoDB ObjectId values.
 */
using MongoDB.Bson;

namespace Cyvatra.Libraries.CSharp.MutexContainer.Factories.Interfaces;

public interface IMongoMutexFactory : IMutexFactory<ObjectId>
{
}
