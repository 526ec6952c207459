/*
 * Wraps a one-slot SemaphoreSlim for one entity id and counts callers that wait for or hold it;
 * Sync runs a delegate under the lock and releases it in finally.
 */
namespace Cyvatra.Libraries.CSharp.MutexContainer.Models;

public class MutexContainer<TIdType>
{
    private int waiters;

    private readonly SemaphoreSlim mutex;
    private readonly Action<MutexContainer<TIdType>> handler;

    internal MutexContainer(TIdType entityId, Action<MutexContainer<TIdType>> handler)
    {
        EntityId = entityId;
        waiters = 0;
        mutex = new SemaphoreSlim(1, 1);
        this.handler = handler;
    }

    public TIdType EntityId { get; private set; }

    /// <summary>
    /// True while any caller waits for or holds the lock.
    /// </summary>
    public bool IsFilled => waiters != 0;


    public void WaitOne()
    {
        lock (this) waiters++;
        mutex.Wait();
    }

    public void Release()
    {
        lock (this) waiters--;
        mutex.Release();
        handler.Invoke(this);
    }

    public T Sync<T>(Func<T> action)
    {
        try
        {
            WaitOne();
            return action.Invoke();
        }
        finally
        {
            Release();
        }
    }

    public async Task<T> Sync<T>(Func<Task<T>> action)
    {
        try
        {
            // Counts the waiter here instead of calling WaitOne, so the wait can be awaited
            // without blocking the thread.
            lock (this) waiters++;
            await mutex.WaitAsync();
            return await action.Invoke();
        }
        finally
        {
            Release();
        }
    }
}
