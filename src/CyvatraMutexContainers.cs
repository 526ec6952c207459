/*
 * Registers the SQL and Mongo mutex factory builders as singletons, so each id kind shares one
 * builder, and the factories and containers it caches, app-wide.
 */
using Cyvatra.Libraries.CSharp.MutexContainer.FactoryBuilders.Implementations;
using Cyvatra.Libraries.CSharp.MutexContainer.FactoryBuilders.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace Cyvatra.Libraries.CSharp.MutexContainer;

public static class CyvatraMutexContainers
{
    public static void AddCyvatraMutexContainers(this IServiceCollection services)
    {
        services.AddSingleton<ISqlMutexFactoryBuilder, SqlMutexFactoryBuilder>();
        services.AddSingleton<IMongoMutexFactoryBuilder, MongoMutexFactoryBuilder>();
    }
}
