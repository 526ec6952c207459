/*
 * Contract for getting the mutex factory of an entity type, either by Type or by generic argument.
 */
using Cyvatra.Libraries.CSharp.MutexContainer.Factories.Interfaces;

namespace Cyvatra.Libraries.CSharp.MutexContainer.FactoryBuilders.Interfaces;

public interface IMutexFactoryBuilder<TIdType>
{
    IMutexFactory<TIdType> GetFor(Type type);

    IMutexFactory<TIdType> GetFor<T>();
}
