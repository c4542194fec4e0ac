/*
 * Wraps Unity PlayerPrefs so that string values are encrypted with SimpleAES on save and decrypted
 * on load. StaticDataManager reads its cached model JSON through LoadPlayerPrefs.
 */
using System;

using UnityEngine;

namespace Assets.Script.Plugin.Utilities
{
    /// <summary>
    /// File操作のヘルプ関数
    /// </summary>
    public class FileUtil
    {
        public FileUtil()
        {

        }

        /// <summary>
        /// PlayerPrefsからloadする
        /// </summary>
        /// <returns>target from playerprefs</returns>
        /// <param name="Key">PlayerPrefsのKey</param>
        public static string LoadPlayerPrefs(string Key)
        {
            // GetString returns an empty string for a key that does not exist, so a missing key
            // returns empty without attempting decryption.
            string encryptedText1 = PlayerPrefs.GetString(Key);
            string ret = string.Empty;
            if (encryptedText1 != string.Empty)
            {
                SimpleAES aes = new SimpleAES();
                ret = aes.DecryptString(encryptedText1);
            }
            return ret;
        }

        /// <summary>
        /// PlayerPrefsからsaveする
        /// </summary>
        /// <returns>ture 保存成功、false 失敗</returns>
        /// <param name="Key">PlayerPrefsのKey</param>
        /// <param name="Value">PlayerPrefsのValue</param>
        public static bool SavePlayerPrefs(string Key, string Value)
        {
            try
            {
                SimpleAES aes = new SimpleAES();
                string encryptedText = aes.EncryptToString(Value);
                // An empty encrypted result counts as failure, and nothing is written.
                if (encryptedText == string.Empty)
                {
                    return false;
                }

                // SetString changes the in-memory preferences; Unity writes them to disk on
                // PlayerPrefs.Save or when the application quits.
                PlayerPrefs.SetString(Key, encryptedText);
            }
            catch (Exception ex)
            {
                Debug.LogWarning(string.Empty + ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// PlayerPrefsからdeleteする
        /// </summary>
        /// <returns>true 削除成功、false 失敗</returns>
        /// <param name="Key">PlayerPrefsのKey</param>
        public static bool DeletePlayerPrefs(string Key)
        {
            try
            {
                PlayerPrefs.DeleteKey(Key);
            }
            catch (Exception ex)
            {
                Debug.LogWarning(string.Empty + ex.ToString());
                return false;
            }
            return true;
        }  
    }
}
