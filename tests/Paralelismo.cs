using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

// Test classes run one after another: Mono's configuration system is not safe to load from
// several threads at once, and the stand-in databases share one folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Tests.OrdemDasClasses", "Tests")]

namespace Tests
{
    /// <summary>
    /// Under Mono, once RestSharp has made a request in the tests' AppDomain, ConfigurationManager
    /// answers without the tests' configuration (no "SelleZa" connection, no appSettings). The
    /// classes of the collection "RestSharp" therefore run after all the others.
    /// </summary>
    public class OrdemDasClasses : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> colecoes)
        {
            // What takes the configuration away: RestSharp encodes query values with System.Web's
            // HttpUtility, whose first call reads HttpEncoder.Current from the web configuration,
            // and Mono's web configuration manager then replaces the application's configuration.
            // An encoder set beforehand is used as it is, so the configuration stays.
            System.Web.Util.HttpEncoder.Current = new System.Web.Util.HttpEncoder();
            return colecoes.OrderBy(c => c.DisplayName == "RestSharp" ? 1 : 0)
                           .ThenBy(c => c.DisplayName, StringComparer.Ordinal);
        }
    }
}
