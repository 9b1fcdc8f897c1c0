/*
 * Starts the Prism application on MEF: it registers the application, CoreModule and Module1
 * assemblies for composition, takes further modules from the application configuration, exports
 * the Shell window as the main window and shows LoginView in its MainContentRegion. The MEF
 * bootstrapper calls these overrides in its own sequence, so the container already exists when
 * CreateShell and InitializeShell run.
 */
using System.ComponentModel.Composition.Hosting;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using System.Windows;
using FenleRex.Views;
using FenleRex.Modules.Core;
using FenleRex.Modules.Module1;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition;

namespace FenleRex
{
    public class Bootstrapper : MefBootstrapper
    {
        protected override void ConfigureAggregateCatalog()
        {
            base.ConfigureAggregateCatalog();

            // Shell and LoginView are resolved through these catalogs below, so they must be
            // exported from one of these assemblies.
            AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(Bootstrapper).Assembly));
            AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(CoreModule).Assembly));
            AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(Module1).Assembly));
        }

        protected override IModuleCatalog CreateModuleCatalog()
        {
            return new ConfigurationModuleCatalog();
        }

        protected override DependencyObject CreateShell()
        {
            return Container.GetExportedValue<Shell>();
        }

        protected override void InitializeShell()
        {
            base.InitializeShell();

            // Shell holds the object returned by CreateShell, so the cast holds; the window is
            // shown before LoginView is placed into it.
            Application.Current.MainWindow = (Window)Shell;
            Application.Current.MainWindow.Show();

            var manager = RegionManager.GetRegionManager(Shell);
            if (manager == null)
            {
                return;
            }

            var view = Container.GetExportedValue<LoginView>();
            if (view == null)
            {
                return;
            }

            // The name LoginView is the key that GoToLoginView in the view models looks up with
            // GetView, so they reuse this instance rather than adding another.
            manager.Regions["MainContentRegion"].Add(view, "LoginView");
        }
    }
}
