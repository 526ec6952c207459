/*
 * Mutex factory keyed by long ids, reusing the base per-id container cache.
 */
using Cyvatra.Libraries.CSharp.MutexContainer.Factories.Interfaces;

namespace Cyvatra.Libraries.CSharp.MutexContainer.Factories.Implementations;

internal class SqlMutexFactory : BaseMutexFactory<long>, ISqlMutexFactory
{
    public SqlMutexFactory()
    {
    }
}
