/*
 * Loads the static game tables from CSV config, driven by GameManager through
 * Initialize(resourcePath). Initialize reads an index file, fills StaticDataManager with each
 * table it lists, then loads region links. The index's first line goes to relatedPath, and each
 * later line up to the first empty one names one table as path;extension. For each table,
 * ConfigItemFactory makes one item per body row, the item reads its row, and the rows are
 * collected by Id. The collected rows are handed to StaticDataManager together with the item's
 * runtime type. A table the factory cannot create an item for is skipped whole.
 */
using Assets.Script.Data;
using Assets.Script.Plugin.DataMasterTool;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Models.BaseStaticDic;
using Assets.Script.Plugin.StaticSync;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Assets.Script.Manager
{
    public class GameDBViewer : MonoBehaviour
    {
        /// <summary>
        /// Public fields are serialized by Unity, so values set in the Inspector replace these
        /// initializers.
        /// </summary>
        public int Debug_Disaster_Cost = 20;
        public Vector3 Debug_Camera_New_Game_Position = new Vector3(0, 0, 0);
        public float Debug_Camera_Focus_Size = 60.0f;
        public float Debug_Leo_Week_Before_Tutorial = 0.1f;

        private static GameDBViewer _instance;
        public static GameDBViewer Instance
        {
            get
            {
                return _instance;
            }
        }

        public string relatedPath = string.Empty;
        /// <summary>
        /// Static file hash 與名字
        /// </summary>
        Dictionary<string, StaticFileHashInfo> staticFileHashDic = new Dictionary<string, StaticFileHashInfo>();
        internal class StaticFileHashInfo
        {
            public bool bNeedUpdate = false;    //是否要更新static file
            public string name = string.Empty;  //檔案名稱
            public string localHash = string.Empty; //local
            public string serverHash = string.Empty;    //server端
            public string localSavePath = string.Empty; //在local存檔位置
        }

        private void Awake()
        {
            // Unity's implicit bool is false for null or destroyed objects, so only a live earlier
            // instance causes this component to be destroyed.
            if (_instance)
            {
                Destroy(this);
            }
            else
                _instance = this;
        }

        public void Initialize(string resourcePath)
        {
            LoadCSVConfig(resourcePath);

            RegionLinkStatic.Load();

            Reset();
        }

        public void Reset()
        {
        }

        private void LoadCSVConfig(string filePath)
        {
            string path;

            #region Loading time record
            System.DateTime dt1 = System.DateTime.Now;
            #endregion Loading time record
            
            path = System.IO.Path.GetDirectoryName(filePath) + "/" + System.IO.Path.GetFileNameWithoutExtension(filePath);

            string fileContent = ConfigLoader.Instance.LoadConfig(filePath);

            List<string> childFilePath = new List<string>();
            using (StringReader main = new StringReader(fileContent))
            {
                // The index file's first line is kept as relatedPath and is not treated as a table
                // entry.
                relatedPath = main.ReadLine();                

                while (true)
                {
                    string line = main.ReadLine();
                    // Stops at the first empty line, or at end of text where ReadLine returns
                    // null. Entries after a blank line are never loaded.
                    if (string.IsNullOrEmpty(line))
                    {
                        break;
                    }

                    childFilePath.Add(line);
                }
            }

            foreach (string line in childFilePath)
            {
                string[] Path_mapping = line.Split(';');
                // Each entry is path;extension, e.g. Data/Region;csv gives Data/Region.csv. Parts
                // after the second are ignored.
                string csvPath = Path_mapping[0] + "." + Path_mapping[1];
                // Holds the CSV text returned by ConfigLoader, which the reader below parses.
                string _relatedPath = ConfigLoader.Instance.LoadConfig(csvPath);
                // The factory key is the lowercase file name plus .csv, e.g. Data/Region.csv gives
                // region.csv.
                string className = System.IO.Path.GetFileNameWithoutExtension(csvPath).ToLower() + ".csv";
                bool skipThisSheet = false;
                Type _currentType = null;
                Dictionary<int, OMFBaseStaticModel> childeBaseStaticDicK = new Dictionary<int, OMFBaseStaticModel>();
                CsvReaderAdapter reader = new CsvReaderAdapter(_relatedPath, false);
                reader.Name = csvPath;
                for (int itemNo = 0; itemNo < reader.BodyLineCount; itemNo++)
                {
                    IConfigItem Item = ConfigItemFactory.Instance.CreateConfigItem(className);

                    // Class居然沒創成功?那就是自動生成的時候沒有連動啊
                    if (Item == null)
                    {
                        // If the factory returns no item, the whole sheet is dropped, including
                        // rows already read. With zero body rows the loop never runs, and Load is
                        // still called, with a null type and an empty dictionary.
                        skipThisSheet = true;
                        break;
                    }

                    Item.Read(reader, itemNo);                    
                    OMFBaseStaticModel tmpBaseStaticInfo = Item as OMFBaseStaticModel;
                    // Id is set from the ID column after Read, and this value keys the dictionary.
                    tmpBaseStaticInfo.Id = reader.GetInt("ID", itemNo);
                    try
                    {
                        // A repeated Id makes Add throw. The exception is swallowed, so the first
                        // row wins: IDs 5, 7, 5 load as {5: first row, 7}.
                        childeBaseStaticDicK.Add(tmpBaseStaticInfo.Id, tmpBaseStaticInfo);
                    }
                    catch
                    {
                    }

                    if (_currentType == null)
                    {
                        // The type of the first created item is what StaticDataManager receives
                        // for the whole sheet.
                        _currentType = Item.GetType();
                    }
                }

                if (skipThisSheet == false)
                {
                    StaticDataManager.GetInstance().Load(_currentType, childeBaseStaticDicK);
                }
            }

            #region Loading time record
            System.DateTime dt2 = System.DateTime.Now;
            TimeSpan span = dt2 - dt1;
            // Elapsed milliseconds for the whole CSV load, logged as a warning.
            Debug.LogWarning("csv load time: " + span.TotalMilliseconds);
            #endregion Loading time record
        }
    }
}
