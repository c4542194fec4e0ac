/*
 * Fills an update's metadata from an already parsed JSON dictionary: the version, the package
 * size, and the list of files with their MD5 sums.
 */
using System;
using System.Collections.Generic;

/// <summary>The update server's metaInfo.txt: {"Version":"1.0.1","PkgSize":"1.2MB","FileList":[{"FileUrl":..,"FileMD5":..}]}.</summary>
public class UpdateMetaInfo
{
    public Version Version;
    public string PkgSize;
    public List<UpdateMetaInfo_File> FileList = new List<UpdateMetaInfo_File>();

    public void FromJson(Dictionary<string, object> json)
    {
        object value;
        // A missing Version gives 0.0, which compares below any real version such as 1.0.1; a
        // string that isn't a version makes the Version constructor throw.
        Version = json.TryGetValue("Version", out value) ? new Version(value.ToString()) : new Version(0, 0);
        PkgSize = json.TryGetValue("PkgSize", out value) ? value.ToString() : string.Empty;
        // Cleared first, so a second FromJson call replaces the list instead of appending to it.
        FileList.Clear();
        // FileList must be a List<object>; any other shape leaves the list empty, and items that
        // aren't dictionaries are skipped.
        if (json.TryGetValue("FileList", out value) && value is List<object>)
        {
            foreach (object item in (List<object>)value)
            {
                var file = item as Dictionary<string, object>;
                if (file == null) continue;
                FileList.Add(new UpdateMetaInfo_File
                {
                    FileUrl = file.TryGetValue("FileUrl", out value) ? value.ToString() : string.Empty,
                    FileMD5 = file.TryGetValue("FileMD5", out value) ? value.ToString() : string.Empty,
                });
            }
        }
    }
}

public class UpdateMetaInfo_File
{
    public string FileUrl;
    /// <summary>Lowercase hex MD5 of the unpacked file.</summary>
    public string FileMD5;
}
