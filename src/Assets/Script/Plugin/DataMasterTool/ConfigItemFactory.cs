using System;
using System.IO;
using Assets.Script.Config;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Plugin.DataMasterTool
{
    /// <summary>Creates the empty row object for a sheet, by its lower-case file name ("globaltable.csv").</summary>
    public class ConfigItemFactory : Singleton<ConfigItemFactory>
    {
        /// <summary>Null when no row type is known for the sheet.</summary>
        public IConfigItem CreateConfigItem(string fileName)
        {
            Type t = ModelKeyConfig.Mapper.GetValue(Path.GetFileNameWithoutExtension(fileName));
            return t == null ? null : Activator.CreateInstance(t) as IConfigItem;
        }
    }
}
