/*
 * Marks a mutex factory whose record ids are long integers.
 */
namespace Cyvatra.Libraries.CSharp.MutexContainer.Factories.Interfaces;

public interface ISqlMutexFactory : IMutexFactory<long>
{
}
