/*
 * Supplies behaviac with file bytes. In the Windows standalone player it reads filePath plus ext
 * directly from disk using backslash separators; on every other platform it uses the base
 * FileManager.
 */
using System;
using System.IO;
using behaviac;

using UnityEngine;


public class BehaviacFileManager : FileManager
{
	public override void FileClose(string filePath, string ext, byte[] pBuffer)
	{
		base.FileClose(filePath, ext, pBuffer);
	}

	public override byte[] FileOpen(string filePath, string ext)
	{
		if (Application.platform == RuntimePlatform.WindowsPlayer)
		{
			string convertedfilePath = (filePath + ext);
			convertedfilePath = convertedfilePath.Replace("/", "\\");
			// The whole file is read in one call, with its length cast to int.
			FileStream fs = new FileStream(convertedfilePath, FileMode.Open);
			BinaryReader binR = new BinaryReader(fs);
			byte[] bytes = binR.ReadBytes((int)fs.Length);
			fs.Close();

			return bytes;
		}
		else
		{
			return base.FileOpen(filePath, ext);
		}
	}
}
