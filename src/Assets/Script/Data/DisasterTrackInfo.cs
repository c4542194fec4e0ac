/*
 * Maps each start point id to a list of block-id paths and keeps one travel time for the track.
 */
using System.Collections.Generic;

namespace Assets.Script.Data
{
    public class DisasterTrackInfo
    {
        public Dictionary<int, List<List<int>>> trackBlockIds;
        public int TravelTime;

        public DisasterTrackInfo()
        {
            trackBlockIds = new Dictionary<int, List<List<int>>>();
        }
    }
}
