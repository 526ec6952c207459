/*
 * Checks the dependency-injection registration and the locking behaviour. Both builders must
 * resolve as singletons, each record type must get its own factory, and each id must get its own
 * container. Sync, in synchronous and async form, must admit one caller at a time and release on
 * throw. WaitOne and Release are tested directly, including that holding one id does not block
 * another. Waits that could hang are bounded by Timeout, so a lock left held fails the test
 * instead of stalling it.
 */
using Cyvatra.Libraries.CSharp.MutexContainer.FactoryBuilders.Interfaces;
using Cyvatra.Libraries.CSharp.MutexContainer.Models;
using Microsoft.Extensions.DependencyInjection;
using MongoDB.Bson;
using Xunit;

namespace Cyvatra.Libraries.CSharp.MutexContainer.Tests;

public class MutexContainerTests
{
    private class Order { }
    private class Customer { }

    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Each call registers and builds a new ServiceProvider rather than reusing one.
    /// </summary>
    private static ServiceProvider Provider()
    {
        var services = new ServiceCollection();
        services.AddCyvatraMutexContainers();
        return services.BuildServiceProvider();
    }

    /// <summary>
    /// Returns the Order container for the given id, going through a newly built provider on every
    /// call.
    /// </summary>
    private static MutexContainer<long> OrderLock(long id) =>
        Provider().GetRequiredService<ISqlMutexFactoryBuilder>().GetFor<Order>().GetFor(id);

    [Fact]
    public void BothBuildersResolveAsSingletons()
    {
        var provider = Provider();
        Assert.Same(provider.GetRequiredService<ISqlMutexFactoryBuilder>(), provider.GetRequiredService<ISqlMutexFactoryBuilder>());
        Assert.Same(provider.GetRequiredService<IMongoMutexFactoryBuilder>(), provider.GetRequiredService<IMongoMutexFactoryBuilder>());
    }

    [Fact]
    public void SqlBuilderGivesOneFactoryAndLockSetPerRecordType()
    {
        var builder = Provider().GetRequiredService<ISqlMutexFactoryBuilder>();
        // The generic and Type overloads must return the very same factory instance for one record
        // type.
        Assert.Same(builder.GetFor<Order>(), builder.GetFor(typeof(Order)));
        Assert.NotSame(builder.GetFor<Order>(), builder.GetFor<Customer>());
        // The same id under two record types must give distinct containers, so locks are scoped by
        // type as well as id.
        Assert.NotSame(builder.GetFor<Order>().GetFor(1), builder.GetFor<Customer>().GetFor(1));
    }

    [Fact]
    public void MongoBuilderGivesOneFactoryAndLockSetPerRecordType()
    {
        var builder = Provider().GetRequiredService<IMongoMutexFactoryBuilder>();
        var id = ObjectId.GenerateNewId();
        Assert.Same(builder.GetFor<Order>(), builder.GetFor(typeof(Order)));
        Assert.NotSame(builder.GetFor<Order>(), builder.GetFor<Customer>());
        Assert.NotSame(builder.GetFor<Order>().GetFor(id), builder.GetFor<Customer>().GetFor(id));
    }

    [Fact]
    public void FactoriesGiveOneLockPerRecordId()
    {
        var provider = Provider();
        var sql = provider.GetRequiredService<ISqlMutexFactoryBuilder>().GetFor<Order>();
        Assert.Same(sql.GetFor(1), sql.GetFor(1));
        Assert.NotSame(sql.GetFor(1), sql.GetFor(2));
        Assert.Equal(1, sql.GetFor(1).EntityId);

        var mongo = provider.GetRequiredService<IMongoMutexFactoryBuilder>().GetFor<Order>();
        var text = ObjectId.GenerateNewId().ToString();
        // Parsing the same text twice gives two equal ObjectId values, so this checks that lookup
        // goes by id value.
        Assert.Same(mongo.GetFor(ObjectId.Parse(text)), mongo.GetFor(ObjectId.Parse(text)));
        Assert.NotSame(mongo.GetFor(ObjectId.Parse(text)), mongo.GetFor(ObjectId.GenerateNewId()));
        Assert.Equal(ObjectId.Parse(text), mongo.GetFor(ObjectId.Parse(text)).EntityId);
    }

    [Fact]
    public async Task SyncRunsOneCallerAtATimeAndReleasesOnThrow()
    {
        var container = OrderLock(1);
        var count = 0;
        var filledInside = true;
        var results = new int[8];
        // If two bodies overlapped they would read the same seen, leaving duplicates in results
        // and count below 8; sorted results equal to 0..7 prove strict turn-taking.
        Parallel.For(0, results.Length, i => results[i] = container.Sync(() =>
        {
            var seen = count;
            // The unsynchronized &= is sound only because it runs inside the lock; it stays true
            // only if IsFilled held in every body.
            filledInside &= container.IsFilled;
            Thread.Sleep(5);
            count = seen + 1;
            return seen;
        }));

        Assert.Equal(results.Length, count);
        Assert.Equal(Enumerable.Range(0, results.Length), results.Order());
        Assert.True(filledInside);
        Assert.False(container.IsFilled);

        // The cast to Func<int> selects the synchronous Sync overload for a lambda that only
        // throws.
        Assert.Throws<InvalidOperationException>(() => container.Sync(new Func<int>(() => throw new InvalidOperationException())));
        Assert.False(container.IsFilled);
        // Running on another thread means a lock left held by the failed call would block here
        // until Timeout fails the test.
        await Task.Run(() => container.Sync(() => 0)).WaitAsync(Timeout);
    }

    [Fact]
    public async Task AsyncSyncHoldsTheLockAcrossAwaitsAndReleasesOnThrow()
    {
        var container = OrderLock(1);
        var count = 0;
        var filledInside = true;
        // Each body awaits Task.Delay while holding the lock, so results equal to 0..3 show that
        // Sync keeps the lock across awaits.
        var results = await Task.WhenAll(Enumerable.Range(0, 4).Select(_ => Task.Run(() => container.Sync(async () =>
        {
            var seen = count;
            filledInside &= container.IsFilled;
            await Task.Delay(5);
            count = seen + 1;
            return seen;
        }))));

        Assert.Equal(4, count);
        Assert.Equal(Enumerable.Range(0, 4), results.Order());
        Assert.True(filledInside);
        Assert.False(container.IsFilled);

        await Assert.ThrowsAsync<InvalidOperationException>(() => container.Sync<int>(async () =>
        {
            // Task.Yield makes the throw happen after an await, testing release on the
            // asynchronous failure path.
            await Task.Yield();
            throw new InvalidOperationException();
        }));
        Assert.False(container.IsFilled);
        await Task.Run(() => container.Sync(() => Task.FromResult(0))).WaitAsync(Timeout);

        container.WaitOne();
        // StartNew does not unwrap, so awaiting it yields the task Sync returned; the outer task
        // completes only if async Sync waits for the held lock without blocking its caller.
        var waiting = await Task.Factory.StartNew(() => container.Sync(() => Task.FromResult(1))).WaitAsync(Timeout);
        Assert.False(waiting.IsCompleted);
        container.Release();
        // After Release, the pending Sync takes the lock, runs and completes with 1.
        Assert.Equal(1, await waiting.WaitAsync(Timeout));
    }

    [Fact]
    public async Task WaitOneBlocksOtherCallersUntilRelease()
    {
        var container = OrderLock(1);
        container.WaitOne();
        var second = Task.Run(() =>
        {
            container.WaitOne();
            container.Release();
        });

        // Gives the second task time to reach its WaitOne before the test checks that it is still
        // blocked.
        await Task.Delay(100);
        Assert.False(second.IsCompleted);
        Assert.True(container.IsFilled);
        container.Release();
        await second.WaitAsync(Timeout);
        // The second task took the lock and released it again, so nothing holds the container.
        Assert.False(container.IsFilled);
    }

    [Fact]
    public async Task DifferentRecordIdsNeverBlockEachOther()
    {
        var factory = Provider().GetRequiredService<ISqlMutexFactoryBuilder>().GetFor<Order>();
        factory.GetFor(1).WaitOne();
        // Id 1 is held by the test thread, yet a Sync on id 2 must finish within Timeout.
        await Task.Run(() => factory.GetFor(2).Sync(() => 0)).WaitAsync(Timeout);
        factory.GetFor(1).Release();
    }
}
