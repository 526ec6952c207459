/*
 * Contract for getting the shared mutex container of one entity id.
 */
using Cyvatra.Libraries.CSharp.MutexContainer.Models;

namespace Cyvatra.Libraries.CSharp.MutexContainer.Factories.Interfaces;

public interface IMutexFactory<TIdType>
{
    MutexContainer<TIdType> GetFor(TIdType entityId);
}
