// Stand-in for Prism 4 (Microsoft.Practices.Prism.MefExtensions), written from the project's
// callers: only the members the FenleRex bootstrapper uses. Not the original library.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Windows;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;

namespace Microsoft.Practices.Prism.MefExtensions
{
    /// <summary>
    /// Start-up sequence over a MEF container: module catalog, aggregate catalog, container (with
    /// the region manager exported into it), the
    /// service locator provider, the shell (given the region manager), then the modules.
    /// </summary>
    public abstract class MefBootstrapper
    {
        protected AggregateCatalog AggregateCatalog { get; set; }

        protected CompositionContainer Container { get; set; }

        protected IModuleCatalog ModuleCatalog { get; set; }

        protected DependencyObject Shell { get; set; }

        public void Run()
        {
            ModuleCatalog = CreateModuleCatalog();
            ModuleCatalog.Initialize();

            AggregateCatalog = new AggregateCatalog();
            ConfigureAggregateCatalog();

            Container = new CompositionContainer(AggregateCatalog);
            var regionManager = new RegionManager();
            Container.ComposeExportedValue<IRegionManager>(regionManager);
            var locator = new MefServiceLocator(Container);
            ServiceLocator.SetLocatorProvider(() => locator);

            Shell = CreateShell();
            if (Shell != null)
            {
                RegionManager.SetRegionManager(Shell, regionManager);
                RegionManager.UpdateRegions();
                InitializeShell();
            }

            InitializeModules();
        }

        protected virtual void ConfigureAggregateCatalog()
        {
        }

        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        /// <summary>
        /// Calls Initialize, once each, on the startup modules of the catalog, found in the
        /// container by their [ModuleExport]; exported modules the catalog lacks are added to it
        /// first. A catalog module not yet in the container has its assembly added to the catalog.
        /// </summary>
        protected virtual void InitializeModules()
        {
            foreach (var export in Container.GetExports<IModule, IModuleExport>())
            {
                if (!ModuleCatalog.Modules.Any(m => m.ModuleName == export.Metadata.ModuleName))
                {
                    ModuleCatalog.AddModule(new ModuleInfo(export.Metadata.ModuleName, export.Metadata.ModuleType.AssemblyQualifiedName));
                }
            }

            foreach (var info in ModuleCatalog.Modules.Where(m => m.InitializationMode == InitializationMode.WhenAvailable).ToList())
            {
                var module = FindModule(info);
                if (module == null)
                {
                    AggregateCatalog.Catalogs.Add(new AssemblyCatalog(Type.GetType(info.ModuleType, true).Assembly));
                    module = FindModule(info);
                }

                if (module == null)
                {
                    throw new InvalidOperationException("The module '" + info.ModuleName + "' (" + info.ModuleType + ") has no [ModuleExport] in the container.");
                }

                module.Value.Initialize();
            }
        }

        private Lazy<IModule, IModuleExport> FindModule(ModuleInfo info)
        {
            var typeName = info.ModuleType.Split(',')[0].Trim();
            return Container.GetExports<IModule, IModuleExport>()
                .FirstOrDefault(e => e.Metadata.ModuleType.FullName == typeName);
        }
    }

    /// <summary>A service locator over the MEF container: a key is the export's contract name.</summary>
    public class MefServiceLocator : ServiceLocatorImplBase
    {
        private readonly CompositionContainer container;

        public MefServiceLocator(CompositionContainer container)
        {
            this.container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            var exports = container.GetExports(Import(serviceType, key, ImportCardinality.ExactlyOne));
            return exports.Single().Value;
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return container.GetExports(Import(serviceType, null, ImportCardinality.ZeroOrMore)).Select(e => e.Value).ToList();
        }

        /// <summary>An import by contract name; asking for object matches any export of that name.</summary>
        private static ImportDefinition Import(Type serviceType, string key, ImportCardinality cardinality)
        {
            var contractName = key ?? AttributedModelServices.GetContractName(serviceType);
            var typeIdentity = serviceType == typeof(object) ? null : AttributedModelServices.GetTypeIdentity(serviceType);
            return new ContractBasedImportDefinition(contractName, typeIdentity, null, cardinality, false, true, CreationPolicy.Any);
        }
    }
}
