using Microsoft.Practices.Prism.Modularity;

namespace FenleRex.Modules.Module1
{
    /// <summary>
    /// The second module the bootstrapper catalogs; it registers nothing at start.
    /// </summary>
    [ModuleExport(typeof(Module1))]
    public class Module1 : IModule
    {
        public void Initialize()
        {
        }
    }
}
