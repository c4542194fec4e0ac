/*
 * Loads asset bundles from the streaming-assets or persistent-data folder, picked by comparing
 * DynamicUpdater's app and persistent versions, and unloads them.
 */
using UnityEngine;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Manager
{
    public class ResourceManager : Singleton<ResourceManager>
    {
        public ResourceManager()
        { }

        public AssetBundle LoadAssetBundle(string strABPath)
        {
            string strABFullPath = string.Empty;
            // Equal versions use the shipped streaming-assets copy; only a strictly higher
            // persistent version switches to persistentDataPath.
            if (DynamicUpdater.Instance.AppVersion >= DynamicUpdater.Instance.PersistentVersion)
            {
                strABFullPath = string.Format("{0}/{1}", Application.streamingAssetsPath, strABPath);
            }
            else
            {
                strABFullPath = string.Format("{0}/{1}", Application.persistentDataPath, strABPath);
            }
            AssetBundle ab = AssetBundle.LoadFromFile(strABFullPath);
            return ab;
        }

        public void UnLoadAssetBundle(AssetBundle ab)
        {
            if(null == ab)
            {
                return;
            }
            // Passing true also destroys objects already loaded from this bundle, so references to
            // them become invalid.
            ab.Unload(true);
        }
    }
}
