/*
 * Parses a tab-separated hurricane track table into a dictionary keyed by track id. The dictionary
 * is built once in the constructor and returned by GetTrackDictionary. Each row gives a track id,
 * a start point id, a comma-separated block-id list and an optional travel time. Rows sharing a
 * track and start point add separate paths. The text is loaded through ConfigLoader from the
 * Common/CommonCsv folder.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Utilities;

namespace Assets.Script.Data
{
    public class DisasterStartPointAnalyzer
    {
        string trackFileName = "disaster_hurricane_track.txt";
        private Dictionary<int, DisasterTrackInfo> _trackDictionary;

        public DisasterStartPointAnalyzer()
        {
            _InitDisasterTracks();
        }

        public Dictionary<int, DisasterTrackInfo> GetTrackDictionary()
        {
            return _trackDictionary;
        }

        void _InitDisasterTracks()
        {
            trackFileName = "Common/CommonCsv/" + trackFileName;

            var configText = Singleton<ConfigLoader>.Instance.LoadConfig(trackFileName);
            StringReader reader = new StringReader(configText);

            _trackDictionary = new Dictionary<int, DisasterTrackInfo>();

            // The first line is read and dropped as a header before the loop.
            string line = reader.ReadLine();
            while ((line = reader.ReadLine()) != null)
            {
                var lineStr = line.Split('\t');

                // A row with fewer than three columns ends parsing, so every later row is dropped
                // and the dictionary keeps only what came before.
                if (lineStr.Length < 3)
                {
                    return;
                }

                string disasterTrackId = lineStr[0].ToString();
                string startPointId = lineStr[1].ToString();

                int dTrackId = -1;
                bool isResult = int.TryParse(disasterTrackId, out dTrackId);
                if (isResult)
                {
                    if (!_trackDictionary.ContainsKey(dTrackId))
                    {
                        _trackDictionary.Add(dTrackId, new DisasterTrackInfo());
                    }

                    // Travel time sits in the optional fourth column; when several rows share a
                    // track id, the last value that parses wins.
                    if (lineStr.Length >= 4)
                    {
                        string travelID = lineStr[3].ToString();
                        int travelTime;
                        if (int.TryParse(travelID, out travelTime))
                        {
                            _trackDictionary[dTrackId].TravelTime = travelTime;
                        }
                    }

                    int stPointId = -1;
                    isResult = int.TryParse(startPointId, out stPointId);
                    if (isResult)
                    {
                        string blockString = lineStr[2].ToString();
                        var strs = blockString.Split(',');

                        List<int> blockIds = new List<int>();
                        for (var i = 0; i < strs.Length; i++)
                        {
                            var item = strs[i];
                            int blockId = -1;
                            // Entries that don't parse are skipped with a warning, so "12,x,14"
                            // yields the path [12, 14].
                            isResult = int.TryParse(item, out blockId);
                            if (isResult)
                            {
                                blockIds.Add(blockId);
                            }
                            else
                            {
                                Debug.LogWarning("No content found for disaster track block id");
                            }
                        }

                        if (!_trackDictionary[dTrackId].trackBlockIds.ContainsKey(stPointId))
                        {
                            _trackDictionary[dTrackId].trackBlockIds.Add(stPointId, new List<List<int>>());
                        }

                        // Each row appends its own copy of the path, so two rows for track 3,
                        // start 7 leave trackBlockIds[7] holding two lists.
                        _trackDictionary[dTrackId].trackBlockIds[stPointId].Add(new List<int>(blockIds));
                    }
                    else
                    {
                        Debug.LogWarning("No content found for disaster start point id");
                    }
                }
                else
                {
                    Debug.LogWarning("No content found for start point id");
                    // A non-numeric track id stops the whole parse, while a bad start point id
                    // only skips its row.
                    return;
                }
            }
        }
    }
}
