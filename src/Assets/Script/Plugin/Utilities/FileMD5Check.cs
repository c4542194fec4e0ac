/*
 * Computes the MD5 digest of a file's bytes as 32 lowercase hex characters. On any exception it
 * logs the error and returns an empty string.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Assets.Script.Plugin.Utilities
{
    public class FileMD5Check
    {

        public FileMD5Check()
        {
        }
 
        public static string getFileMD5Hash(string filePath)
        {
            string fileMD5 = string.Empty;
            try
            {
                FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                // The whole file is read into memory with one Read call, and its length is
                // narrowed to int.
                int nFileLen = (int)fs.Length;
                byte[] fileData = new byte[nFileLen];
                fs.Read(fileData, 0, nFileLen);
                fs.Close();

                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] result = md5.ComputeHash(fileData);
                foreach (byte b in result)
                {
                    // Convert.ToString(b, 16) is lowercase and unpadded, so bytes below 16 get a
                    // leading zero: 0x0a becomes "0a", keeping every byte at two characters.
                    string str = Convert.ToString(b, 16);
                    if (b < 16)
                    {
                        fileMD5 += "0";
                    }
                    fileMD5 += str;
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(string.Empty + ex.ToString());
                UnityEngine.Debug.LogError("File not found error in MD5 check. File Path = " + filePath);
            }
            return fileMD5;
        }
    }
}
