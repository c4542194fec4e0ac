/*
 * Counts analytics events by category and appends each one to a log file in the persistent data
 * folder as a tab-separated line holding a timestamp. Instance creates a shared object on first
 * use. GenerateSummaryForNewGame replaces the counts with just the start time, and each
 * SetEventLog then adds one to its category's count. GenerateSummaryForEndGame adds the minutes
 * played before it logs the summary. Serialize and Deserialize copy the counts to and from save
 * data, so a loaded game keeps counting from the saved numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using UnityEngine;

namespace DataTrack
{
    /// <summary>
    /// In-house analytics without a network: every event is appended to persistentDataPath/datatrack.log as
    /// "time, event, parameters as JSON". The summary of the current game counts its events; it is saved with the
    /// game (through GameSettings) and logged at the game's start and end.
    /// </summary>
    public class DataTrackBase
    {
        private static DataTrackBase s_instance;
        public static DataTrackBase Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new DataTrackBase();
                }
                return s_instance;
            }
        }

        private const string GAME_START = "GameStart";
        private Dictionary<string, object> m_summary = new Dictionary<string, object>();

        public static string LogPath
        {
            get { return Application.persistentDataPath + "/datatrack.log"; }
        }

        public void SetEventLog(EDataTrackType category, IDictionary<EDataTrackType, object> data)
        {
            // Keys become their enum names, such as "scenarioId", and the values are kept as they
            // are; a null map gives an empty dictionary instead.
            var named = new Dictionary<string, object>();
            if (data != null)
            {
                foreach (var pair in data)
                {
                    named[pair.Key.ToString()] = pair.Value;
                }
            }
            SetEventLog(category, named);
        }

        public void SetEventLog(EDataTrackType category, Dictionary<string, object> data)
        {
            string name = category.ToString();
            object count;
            // Convert.ToInt64 accepts whatever numeric type a restored summary holds, so a stored
            // 3 (int, long or double) becomes the long 4; a category with no entry yet starts at
            // 1.
            m_summary[name] = (m_summary.TryGetValue(name, out count) ? Convert.ToInt64(count) : 0) + 1;
            Write(name, data);
        }

        public void GenerateSummaryForNewGame()
        {
            m_summary = new Dictionary<string, object>();
            // The start time is stored as the long from ToBinary so it can go into JSON and save
            // data; GenerateSummaryForEndGame turns it back with FromBinary.
            m_summary[GAME_START] = DateTime.Now.ToBinary();
            Write("NewGameSummary", m_summary);
        }

        public void GenerateSummaryForEndGame()
        {
            object start;
            // When the summary has no GameStart entry, because no new game was generated or the
            // loaded summary lacks it, PlayMinutes is left out.
            if (m_summary.TryGetValue(GAME_START, out start))
            {
                // Truncated to whole minutes, so 90 seconds gives 1; the summary is not cleared,
                // so later events keep adding to it.
                m_summary["PlayMinutes"] = (long)(DateTime.Now - DateTime.FromBinary(Convert.ToInt64(start))).TotalMinutes;
            }
            Write("EndGameSummary", m_summary);
        }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            // A copy, so events logged later don't change the dictionary handed to the save.
            return new Dictionary<string, object>(m_summary);
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // Replaces the current counts with a copy of the loaded entries.
            m_summary = new Dictionary<string, object>(data);
        }

        private void Write(string name, Dictionary<string, object> data)
        {
            try
            {
                // Each line holds the local time in round-trip "O" format, the name and the data
                // as JSON, separated by tabs. If writing fails, only a warning is logged; the
                // event's count has already been taken.
                File.AppendAllText(LogPath, string.Format("{0:O}\t{1}\t{2}\n", DateTime.Now, name, Json.Serialize(data)));
            }
            catch (Exception e)
            {
                Debug.LogWarning("DataTrack: " + e.Message);
            }
        }
    }
}
