/*
 * Configures the behaviac runtime at startup through a lazily created singleton. Init creates the
 * shared file manager if there is none, turns on logging, and points the workspace at the exported
 * XML trees. It then exports agent metadata.
 */
using behaviac;
public class BehaviorSystem
{
	protected static BehaviacFileManager ms_fileSystem;
	public BehaviorSystem()
	{
	}
	public static BehaviorSystem _instance = null;
	public static BehaviorSystem Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new BehaviorSystem();
			}
			return _instance;
		}
	}
	private string WorkspaceExportPath
	{
		get {
			// The Windows editor and Windows player both resolve the path under
			// Application.dataPath; any other platform gets a relative path that starts at
			// "Assets".
			string rPath = "/Resources/BTResource/Exported";
			string ret = string.Empty;
			if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor)
			{
				ret = UnityEngine.Application.dataPath + rPath;
			}
			else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer)
			{
				ret = UnityEngine.Application.dataPath + rPath;
			}
			else
			{
				ret = "Assets" + rPath;
			}
		return ret;
	}
	}
		
	/// <summary>
	/// A second call reuses the existing file manager, and the method returns true in every case.
	/// </summary>
	public bool Init()
	{
		if (ms_fileSystem == null){
			ms_fileSystem = new BehaviacFileManager();
		}
			behaviac.Config.IsLogging = true;
		behaviac.Workspace.Instance.FilePath = WorkspaceExportPath;
		behaviac.Workspace.Instance.FileFormat = behaviac.Workspace.EFileFormat.EFF_xml;
		behaviac.Workspace.Instance.ExportMetas("BTWorkspace/Workspace/xmlmeta/AI_BTMeta.xml");
		behaviac.Debug.Log("AI_BT meta data export over.");
		behaviac.Agent.SetIdMask (0xffffffff);
		return true;
	}
}
