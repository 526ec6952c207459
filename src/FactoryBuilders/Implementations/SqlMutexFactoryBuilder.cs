/*
 * Works like the Mongo builder but for long ids: one SQL mutex factory is cached per Type and
 * reached by both GetFor overloads.
 */
using System.Collections.Concurrent;
using Cyvatra.Libraries.CSharp.MutexContainer.Factories.Implementations;
using Cyvatra.Libraries.CSharp.MutexContainer.Factories.Interfaces;
using Cyvatra.Libraries.CSharp.MutexContainer.FactoryBuilders.Interfaces;

namespace Cyvatra.Libraries.CSharp.MutexContainer.FactoryBuilders.Implementations;

internal class SqlMutexFactoryBuilder : ISqlMutexFactoryBuilder
{
    private readonly ConcurrentDictionary<Type, object> factories;
    private readonly ISqlMutexFactoryBuilder self;

    public SqlMutexFactoryBuilder()
    {
        factories = new ConcurrentDictionary<Type, object>();
        // A typed reference is needed because GetFor(Type) is an explicit interface member and
        // can't be called on this directly.
        self = this;
    }

    IMutexFactory<long> IMutexFactoryBuilder<long>.GetFor(Type type)
    {
        return factories.GetOrAdd(type, _ => new SqlMutexFactory()) as ISqlMutexFactory;
    }

    /// <summary>
    /// Returns the same factory as GetFor(typeof(T)).
    /// </summary>
    IMutexFactory<long> IMutexFactoryBuilder<long>.GetFor<T>() => self.GetFor(typeof(T));
}
