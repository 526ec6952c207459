/*
 * Registers the mutex containers, takes per-record containers from the SQL (long id) and MongoDB
 * (ObjectId) factories, and runs eight concurrent read-sleep-write increments through Sync, first
 * with synchronous and then with async bodies, printing the totals and lock state.
 */
using Cyvatra.Libraries.CSharp.MutexContainer;
using Cyvatra.Libraries.CSharp.MutexContainer.FactoryBuilders.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using MongoDB.Bson;

var services = new ServiceCollection();
services.AddCyvatraMutexContainers();
var provider = services.BuildServiceProvider();

var orders = provider.GetRequiredService<ISqlMutexFactoryBuilder>().GetFor<Order>();
var customers = provider.GetRequiredService<IMongoMutexFactoryBuilder>().GetFor<Customer>();
var order1 = orders.GetFor(1);
var order2 = orders.GetFor(2);
var customer = customers.GetFor(ObjectId.GenerateNewId());

const int updates = 8;
var stock = 0;
Console.WriteLine($"order {order1.EntityId} lock filled before: {order1.IsFilled}");
// Overlapping bodies would read the same stock and lose updates, so the printed value reaches 8
// only if Sync admits one caller at a time.
Parallel.For(0, updates, _ => order1.Sync(() =>
{
    var seen = stock;
    Thread.Sleep(1);
    return stock = seen + 1;
}));
Console.WriteLine($"order {order1.EntityId}: {updates} sync updates, value {stock}");

var balance = 0;
await Task.WhenAll(Enumerable.Range(0, updates).Select(_ => Task.Run(() => customer.Sync(async () =>
{
    var seen = balance;
    await Task.Delay(1);
    return balance = seen + 1;
}))));
Console.WriteLine($"customer {customer.EntityId}: {updates} async updates, value {balance}");
Console.WriteLine($"order {order1.EntityId} lock filled after: {order1.IsFilled}");
Console.WriteLine($"order {order2.EntityId} has its own lock: {order1 != order2}");

class Order { }
class Customer { }
