using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Data.Common;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.SqlServer;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Input;
using FenleRex.Context;
using FenleRex.Web.Models;
using Xunit;

namespace FenleRex.Tests
{
    /// <summary>
    /// Test helper: a CrmDomainContext whose EF6 model is built for SQL Server without a server.
    /// App.config names TestDbConfiguration as EF's configuration, which gives the provider
    /// manifest token "2008" instead of asking the server, so the connection string in App.config
    /// is never opened. A query's SQL text is then its ToString(). Also the tests' other shared
    /// helpers: the criteria a list's search hands on, and a run under another culture.
    /// </summary>
    public static class TestDb
    {
        public static CrmDomainContext NewContext()
        {
            return new CrmDomainContext();
        }

        /// <summary>
        /// The values EF would send with a query's SQL (its p__linq__ parameters), in order.
        /// </summary>
        public static List<object> ParameterValues(IQueryable query)
        {
            const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            var internalQuery = query.GetType().GetProperty("InternalQuery", Any).GetValue(query, null);
            var objectQuery = (ObjectQuery)internalQuery.GetType().GetProperty("ObjectQuery", Any).GetValue(internalQuery, null);
            objectQuery.ToTraceString();
            return objectQuery.Parameters.Select(p => p.Value).ToList();
        }

        /// <summary>
        /// Runs a list or picker view model's Search command and returns the criteria it handed to
        /// its paged view (Data). The load that follows needs a database server and fails here.
        /// </summary>
        public static string SearchCriteria(object viewModel)
        {
            var type = viewModel.GetType();
            var data = (PagedCollectionView)type.GetProperty("Data").GetValue(viewModel, null);
            Record.Exception(() => ((ICommand)type.GetProperty("SearchCommand").GetValue(viewModel, null)).Execute(null));
            return (string)data.QueryParameters.Single(p => p.ParameterName == "searchCriteria").Value;
        }

        /// <summary>
        /// Runs the action with the thread's culture set to the one given.
        /// </summary>
        public static void InCulture(CultureInfo culture, Action action)
        {
            var saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = culture;
            try { action(); }
            finally { Thread.CurrentThread.CurrentCulture = saved; }
        }

        /// <summary>
        /// The context's own Fenlerex_dbEntities (its private ObjectContext).
        /// </summary>
        public static Fenlerex_dbEntities Entities(CrmDomainContext context)
        {
            var property = typeof(CrmDomainContext).GetProperty("ObjectContext", BindingFlags.Instance | BindingFlags.NonPublic);
            return (Fenlerex_dbEntities)property.GetValue(context, null);
        }
    }

    /// <summary>
    /// EF6 configuration of the tests (named in App.config): SQL Server provider, fixed manifest
    /// token.
    /// </summary>
    public class TestDbConfiguration : DbConfiguration
    {
        public TestDbConfiguration()
        {
            SetProviderServices(SqlProviderServices.ProviderInvariantName, SqlProviderServices.Instance);
            SetManifestTokenResolver(new FixedTokenResolver());
        }

        private class FixedTokenResolver : IManifestTokenResolver
        {
            public string ResolveManifestToken(DbConnection connection)
            {
                return "2008";
            }
        }
    }
}
