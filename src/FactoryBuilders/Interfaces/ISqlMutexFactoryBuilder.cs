/*
 * Marks a builder of mutex factories keyed by long ids.
 */
namespace Cyvatra.Libraries.CSharp.MutexContainer.FactoryBuilders.Interfaces;

public interface ISqlMutexFactoryBuilder : IMutexFactoryBuilder<long>
{
}
