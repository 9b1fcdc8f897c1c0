// Stand-in for Prism 4 (Microsoft.Practices.Prism.Modularity), written from the project's callers:
// only what the FenleRex bootstrapper and its two modules use. Not the original library.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Linq;

namespace Microsoft.Practices.Prism.Modularity
{
    /// <summary>A module: Initialize is called once, after the shell is shown.</summary>
    public interface IModule
    {
        void Initialize();
    }

    public enum InitializationMode
    {
        WhenAvailable,
        OnDemand
    }

    /// <summary>A module the catalog knows: its name and its assembly-qualified type name.</summary>
    public class ModuleInfo
    {
        public ModuleInfo(string moduleName, string moduleType)
        {
            ModuleName = moduleName;
            ModuleType = moduleType;
        }

        public string ModuleName { get; set; }

        public string ModuleType { get; set; }

        public InitializationMode InitializationMode { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void AddModule(ModuleInfo moduleInfo);

        void Initialize();
    }

    /// <summary>A catalog filled in code.</summary>
    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules
        {
            get { return modules; }
        }

        public void AddModule(ModuleInfo moduleInfo)
        {
            if (modules.Any(m => m.ModuleName == moduleInfo.ModuleName))
            {
                throw new InvalidOperationException("A module named '" + moduleInfo.ModuleName + "' is already in the catalog.");
            }

            modules.Add(moduleInfo);
        }

        public virtual void Initialize()
        {
        }
    }

    /// <summary>
    /// Reads the modules from the application configuration file's "modules" section:
    /// &lt;module moduleName="X" moduleType="Ns.X, Assembly" assemblyFile="Assembly.dll" startupLoaded="true" /&gt;.
    /// A file with no such section gives an empty catalog.
    /// </summary>
    public class ConfigurationModuleCatalog : ModuleCatalog
    {
        public override void Initialize()
        {
            var section = ConfigurationManager.GetSection(ModulesConfigurationSection.SectionName) as ModulesConfigurationSection;
            if (section == null)
            {
                return;
            }

            foreach (ModuleConfigurationElement element in section.Modules)
            {
                AddModule(new ModuleInfo(element.ModuleName, element.ModuleType)
                {
                    InitializationMode = element.StartupLoaded ? InitializationMode.WhenAvailable : InitializationMode.OnDemand
                });
            }
        }
    }

    /// <summary>The "modules" configuration section (declared in configSections with this type).</summary>
    public class ModulesConfigurationSection : ConfigurationSection
    {
        public const string SectionName = "modules";

        [ConfigurationProperty("", IsDefaultCollection = true)]
        public ModuleConfigurationElementCollection Modules
        {
            get { return (ModuleConfigurationElementCollection)base[""]; }
        }
    }

    [ConfigurationCollection(typeof(ModuleConfigurationElement), AddItemName = "module", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class ModuleConfigurationElementCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        protected override string ElementName
        {
            get { return "module"; }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ModuleConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ModuleConfigurationElement)element).ModuleName;
        }
    }

    public class ModuleConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("moduleName", IsRequired = true, IsKey = true)]
        public string ModuleName
        {
            get { return (string)this["moduleName"]; }
        }

        [ConfigurationProperty("moduleType", IsRequired = true)]
        public string ModuleType
        {
            get { return (string)this["moduleType"]; }
        }

        // Declared so the configuration accepts the attribute; the module is found by its type.
        [ConfigurationProperty("assemblyFile", IsRequired = false)]
        public string AssemblyFile
        {
            get { return (string)this["assemblyFile"]; }
        }

        [ConfigurationProperty("startupLoaded", IsRequired = false, DefaultValue = true)]
        public bool StartupLoaded
        {
            get { return (bool)this["startupLoaded"]; }
        }
    }

    /// <summary>The metadata a [ModuleExport] carries.</summary>
    public interface IModuleExport
    {
        string ModuleName { get; }

        Type ModuleType { get; }
    }

    /// <summary>
    /// Exports a module class to MEF under the IModule contract, so the bootstrapper finds it in
    /// the container and calls its Initialize.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ModuleExportAttribute : ExportAttribute, IModuleExport
    {
        public ModuleExportAttribute(Type moduleType)
            : base(typeof(IModule))
        {
            ModuleType = moduleType;
            ModuleName = moduleType.Name;
        }

        public string ModuleName { get; set; }

        public Type ModuleType { get; private set; }
    }
}
