/*
 * Checks a remote metadata file at startup. When the server version is newer only past its major
 * and minor parts, it downloads a package, LZMA-decodes it into config.ab in persistent storage
 * and verifies its MD5. A newer major or minor version asks the player to open the store instead.
 * BeginUpdate shows the panel and starts the check; every path ends either at End, which hides the
 * panel a frame later and calls the stored callback once, or at a prompt whose answer OnCallBack
 * routes to m_WaitAction. The package version lives in version.txt.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Localization;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Utilities;
using Assets.Script.UI;
using SevenZip.Compression.LZMA;
using Decoder = SevenZip.Compression.LZMA.Decoder;
using UnityEngine;
using Application = UnityEngine.Application;

/// <summary>
/// 动态更新(目前支持，玩家动态更新包)
/// 目前APP启动时先更新，更新完再提示版本更新
/// 
/// 需要动态更新的文件维护在metaInfo.txt文件中，更新与文件校验依赖此文件
/// </summary>
public class DynamicUpdater : Singleton<DynamicUpdater>
{
    public static string s_platform = "android";
    public static string s_versionType = "live";
    /// <summary>
    /// Built once when the instance is constructed from the "UpdateAddress" setting; later changes to
    /// s_platform or s_versionType do not reach it.
    /// </summary>
    string m_updateAddress = string.Format(PlayerPrefs.GetString("UpdateAddress", "https://updates.example") + "/{0}/{1}", s_versionType, s_platform);


    /// <summary>
    /// AppVersion comes from the installed build. PersistentVersion is the text of version.txt,
    /// raised by a verified package or a major app update; the check compares against the higher of
    /// the two.
    /// </summary>
    public Version AppVersion;
    public Version PersistentVersion;

    /// <summary>
    /// Holds the request of whichever coroutine ran last; each path disposes it once its text,
    /// bytes or error has been used.
    /// </summary>
    private WWW m_downloadHelper;
    private UpdateMetaInfo m_metaInfo;
    /// <summary>
    /// Set only by Action_Retry, so a failed metadata check on the first attempt ends quietly,
    /// while a failure during a retry asks again.
    /// </summary>
    private bool m_bIsRetrying = false;

    private Panel_DynamicUpdate m_dynamicUpdatePanel;
    /// <summary>
    /// Action to run if the player confirms the current prompt; each prompt sets it just before
    /// showing itself.
    /// </summary>
    private Action m_WaitAction;
    private Action m_OnUpdateOver;

    //下载进度
    public float DownloadProgress
    {
        get { return m_downloadHelper == null ? 0 : m_downloadHelper.progress; }
    }

    /// <summary>
    /// Runs when the singleton is created. A missing version.txt is written from the app version,
    /// while an existing one is parsed, so its text must be a valid version string.
    /// </summary>
    public DynamicUpdater()
    {
        AppVersion = new Version(Application.version);

        string persistentVersionPath = Application.persistentDataPath + "/version.txt";
        if (File.Exists(persistentVersionPath))
        {
            PersistentVersion = new Version(File.ReadAllText(persistentVersionPath).Trim());
        }
        else
        {
            PersistentVersion = AppVersion;
            WritePersistentVersion();
        }
    }

    /// <summary>
    /// True only when the app's major number is higher than the stored one, e.g. app 2.0.1 over
    /// stored 1.4.7. It then stores the app version, so a second call returns false.
    /// </summary>
    public bool IsJustPassAppUpdate()
    {
        if (AppVersion.Major > PersistentVersion.Major)
        {
            PersistentVersion = AppVersion;
            WritePersistentVersion();
            return true;
        }

        return false;
    }
    

    //开始更新
    public void BeginUpdate(Action onUpdateOver)
    {
        if (onUpdateOver == null)
        {
            return;
        }

        LocalizationManager.Instance.LoadData(Resources.Load<TextAsset>("DynamicUpdateLocalization").text);

        m_bIsRetrying = false;

        m_OnUpdateOver = onUpdateOver;

        m_dynamicUpdatePanel = UIGeneralManager.Instance.ShowPanel(UIPanelType.Dynamic_Update, true) as Panel_DynamicUpdate;

        Action_CheckUpdate();
    }

    //添加短暂延时,以保证动态更新界面完全关闭后再resume游戏,否则可能会需要重复点击popback游戏才能继续
    private void End()
    {
        m_dynamicUpdatePanel.End();
        ApplicationMgr.Instance.StartCoroutine(Coroutine_End());
    }

    private IEnumerator Coroutine_End()
    {
        yield return null; // Wait for one frame
        UIGeneralManager.Instance.ShowPanel(UIPanelType.Dynamic_Update, false);

        // Cleared after the call so the callback fires once per BeginUpdate.
        m_OnUpdateOver();
        m_OnUpdateOver = null;
    }

    /// Actions, which UI element can trigger ///

    //检查是否更新
    private void Action_CheckUpdate()
    {
        ApplicationMgr.Instance.StartCoroutine(Coroutine_CheckUpdate());
    }

    //执行更新
    private void Action_DoUpdate()
    {
        ApplicationMgr.Instance.StartCoroutine(Coroutine_DoUpdate());
    }

    //应用升级
    private void Action_DoAppUpdate()
    {
        // Opens the store page for the package name and ends the flow without waiting for the
        // install.
        Application.OpenURL("http://play.google.com/store/apps/details?id=" + ApplicationMgr.Instance.PACKAGE_NAME);
        End();
    }

    //重试
    private void Action_Retry()
    {
        m_bIsRetrying = true;
        ApplicationMgr.Instance.StartCoroutine(Coroutine_CheckUpdate());
    }

    //点击确认更新按钮
    private void OnCallBack(bool bArg)
    {
        // A declined prompt ends the flow; an accepted one runs the action saved by that prompt.
        if (bArg == true)
        {
            m_WaitAction();
        }
        else
        {
            End();
        }
    }

	/// <summary>
	/// Fetches metaInfo.txt with a fixed five-second limit measured from the start. A timeout, an
	/// error, unparsable JSON or a server version no newer than the local one ends the flow, except
	/// that a failed fetch during a retry asks again.
	/// </summary>
	private IEnumerator Coroutine_CheckUpdate()
	{
		m_dynamicUpdatePanel.ShowCheckingUpdate();

		string url = m_updateAddress + "/metaInfo.txt";
		m_downloadHelper = new WWW(url);
        m_downloadHelper.threadPriority = ThreadPriority.BelowNormal;

		float fStartTime = Time.time;
        do
        {
            if (m_downloadHelper.isDone || !string.IsNullOrEmpty(m_downloadHelper.error))
            {
                break;
            }

            float fNowTime = Time.time;
            if (fNowTime - fStartTime >= 5)
            {
                break;
            }

            yield return null;
        }
        while (true);

		// The wait loop also exits on timeout, so isDone has to be checked again here.
		if (!m_downloadHelper.isDone || !string.IsNullOrEmpty(m_downloadHelper.error))
		{
            m_downloadHelper.Dispose();
            if (m_bIsRetrying)
            {
                m_WaitAction = Action_Retry;
                m_dynamicUpdatePanel.ShowAskRetry(OnCallBack);
            }
            else
            {
                End();
            }
            yield break;
		}

        string content = m_downloadHelper.text;
        m_downloadHelper.Dispose();

        var metaInfoDic = Json.Deserialize(content) as Dictionary<string, object>;
		if (metaInfoDic == null)
		{
            End();
            yield break;
        }

        m_metaInfo = new UpdateMetaInfo();
        m_metaInfo.FromJson(metaInfoDic);

        // Takes the newer of the two, so a downloaded package counts as installed even when the
        // app build is older.
        Version localVersion = AppVersion >= PersistentVersion ? AppVersion : PersistentVersion;

		if (localVersion >= m_metaInfo.Version)
		{
            End();
            yield break;
        }

        // A higher major or minor number calls for a new app, not a package. Example: local 1.2.5
        // against server 1.3.0 asks for an app update; against 1.2.6 it downloads the package.
        if (m_metaInfo.Version.Major > localVersion.Major || m_metaInfo.Version.Minor > localVersion.Minor)
        {
            m_WaitAction = Action_DoAppUpdate;
            m_dynamicUpdatePanel.ShowAskAppUpdate(OnCallBack);
            yield break;
        }

		m_WaitAction = Action_DoUpdate;
        m_dynamicUpdatePanel.ShowAskUpdate(m_metaInfo.PkgSize, OnCallBack);

        yield break;
    }

    //执行更新
    private IEnumerator Coroutine_DoUpdate()
    {
        // Downloads the first file in the metadata list and decodes it into config.ab while the
        // previous file sits in a .bak copy, then checks its MD5. A failure restores the backup
        // where one was made and offers a retry that repeats the metadata check. Success deletes
        // the backup and records the server version.
        m_dynamicUpdatePanel.ShowUpdating();

        // An empty file list offers a retry instead of treating the update as done.
        if (m_metaInfo.FileList.Count <= 0)
        {
            m_WaitAction = Action_Retry;
            m_dynamicUpdatePanel.ShowAskRetry(OnCallBack);
            yield break;
        }

        //一次下载一个
        UpdateMetaInfo_File metaInfo_file = m_metaInfo.FileList[0];
        string url = metaInfo_file.FileUrl;

        m_downloadHelper = new WWW(url);

        float fStartTime = Time.time;
        float fLastProgress = 0f;
        do
        {
            if (m_downloadHelper.isDone || !string.IsNullOrEmpty(m_downloadHelper.error))
            {
                break;
            }

            float fNowTime = Time.time;
            float fProgress = m_downloadHelper.progress;
            if (fProgress > fLastProgress)
            {
                fLastProgress = fProgress;
                fStartTime = fNowTime;
            }
            // The limit covers idle time since the last progress, so only a transfer that stalls
            // for 10 seconds lands on the retry prompt.
            if (fNowTime - fStartTime >= 10) // 单个文件时间长点
            {
                break;
            }

            yield return null;
        }
        while (true);

        yield return null; // for AddUncompress sleep for a moment

		if (!m_downloadHelper.isDone || !string.IsNullOrEmpty(m_downloadHelper.error))
		{
            m_downloadHelper.Dispose();
            m_WaitAction = Action_Retry;
            m_dynamicUpdatePanel.ShowAskRetry(OnCallBack);
            yield break;
        }

        string strTargetFile = Application.persistentDataPath + "/config.ab";

        string strBackupFile = strTargetFile + ".bak";
        // Moves rather than copies, so no config.ab exists until decoding writes one. If there was
        // none, nothing is backed up, and a later restore does nothing.
        SafelyMoveFile(strTargetFile, strBackupFile);

		Decoder coder = new Decoder ();
        MemoryStream input = new MemoryStream(m_downloadHelper.bytes);
        FileStream output = new FileStream(strTargetFile, FileMode.Create);

        try
        {
            // Package layout: 5 bytes of LZMA decoder properties, then the uncompressed length as
            // an 8-byte integer in machine byte order, then the compressed data.
            byte[] properties = new byte[5];
            input.Read(properties, 0, 5);
            byte[] fileLengthBytes = new byte[8];
            input.Read(fileLengthBytes, 0, 8);
            long fileLength = BitConverter.ToInt64(fileLengthBytes, 0);

            coder.SetDecoderProperties(properties);
            // Decodes from the current input position, just after the 13 header bytes, and writes
            // fileLength bytes to the target file.
            coder.Code(input, output, input.Length, fileLength, null);
            output.Flush();
            output.Close();
            input.Close();
            m_downloadHelper.Dispose();
        }
        catch (Exception)
        {
            input.Close();
            output.Close();
            m_downloadHelper.Dispose();
            SafelyDeleteFile(strTargetFile);
            SafelyMoveFile(strBackupFile, strTargetFile);
            m_WaitAction = Action_Retry;
            m_dynamicUpdatePanel.ShowAskRetry(OnCallBack);
            yield break;
		}

        // GetFileHashCode returns lowercase hex and Equals compares case-sensitively, so FileMD5
        // in the metadata must also be lowercase.
        string hashCode = GetFileHashCode(strTargetFile);
        if (!hashCode.Equals(metaInfo_file.FileMD5))
        {
            SafelyDeleteFile(strTargetFile);
            SafelyMoveFile(strBackupFile, strTargetFile);
            m_WaitAction = Action_Retry;
            m_dynamicUpdatePanel.ShowAskRetry(OnCallBack);
            yield break;
        }

        SafelyDeleteFile(strBackupFile);
        // Recorded only after the hash matches, so a failed package leaves the next check offering
        // it again.
        PersistentVersion = m_metaInfo.Version;
        WritePersistentVersion();

        End();
        yield break;
    }

    // 做了什么
    // 把下载下来的metaInfo里的Version保存一下，下次直接读取其中的版本号输出
    void WritePersistentVersion()
    {
        // FileMode.Create truncates an existing version.txt before PersistentVersion's text is
        // written.
        string path = Application.persistentDataPath + "/version.txt";
        FileStream fileStream = new FileStream(path, FileMode.Create);
        StreamWriter streamWriter = new StreamWriter(fileStream);

        streamWriter.Write(PersistentVersion.ToString());
        streamWriter.Flush();
        streamWriter.Close();
        fileStream.Close();
    }
    
    private static void SafelyDeleteFile(string path)
    {
        if (!File.Exists(path))
        {
            return;
        }

        File.Delete(path);
    }
    
    /// <summary>
    /// A missing source does nothing. An existing destination is deleted first because File.Move
    /// does not overwrite.
    /// </summary>
    private static void SafelyMoveFile(string srcPath, string destPath)
    {
        if (!File.Exists(srcPath))
        {
            return;
        }

        SafelyDeleteFile(destPath);
        File.Move(srcPath, destPath);
    }
    
    //获取文件的MD5校验码
    public static string GetFileHashCode(string filePath)
    {
        // Hashes the whole file and returns 32 lowercase hex characters, two per byte of the
        // 16-byte MD5.
        FileStream fileStream = new FileStream(filePath, FileMode.Open);
        MD5 mD5 = new MD5CryptoServiceProvider();
        byte[] buffer = mD5.ComputeHash(fileStream);
        fileStream.Close();
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < buffer.Length; ++i)
        {
            // x2 pads each byte to two digits, so 10 becomes "0a" and the string length stays
            // fixed.
            builder.Append(buffer[i].ToString("x2"));
        }

        return builder.ToString();
    }
}
