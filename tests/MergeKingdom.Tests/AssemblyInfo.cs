using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

// The game's services and the engine stand-in are process-wide, so tests run one at a time, and
// the service registry's own tests (which destroy every service) run last.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("ServiceLocatorTestsLast", "MergeKingdom.Tests")]

public class ServiceLocatorTestsLast : ITestCollectionOrderer
{
    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
    {
        return testCollections.OrderBy(c => c.DisplayName.Contains(nameof(ServiceLocatorTests)) ? 1 : 0);
    }
}
