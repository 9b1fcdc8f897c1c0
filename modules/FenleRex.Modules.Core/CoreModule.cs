using Microsoft.Practices.Prism.Modularity;

namespace FenleRex.Modules.Core
{
    /// <summary>
    /// The core module: its assembly carries the report templates (Reports/*Rpt.xaml) that the
    /// report viewer loads; it registers nothing at start.
    /// </summary>
    [ModuleExport(typeof(CoreModule))]
    public class CoreModule : IModule
    {
        public void Initialize()
        {
        }
    }
}
