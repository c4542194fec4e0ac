/*
 * Describes one disaster hit on a city for event listeners: the disaster type, a source id, the
 * city's health points and the region id. The constructor fills them in that order.
 */
using System;
using Assets.Script.Skill;

namespace Assets.Script.Manager
{
    /// <summary>A disaster damaged a city.</summary>
    public class DisasterDamageEventArgs : EventArgs
    {
        public EDisasterType disasterType;
        public int sourceId;
        public int cityHealthPoint;
        public int regionId;

        public DisasterDamageEventArgs(EDisasterType disasterType, int sourceId, int cityHealthPoint, int regionId)
        {
            this.disasterType = disasterType;
            this.sourceId = sourceId;
            this.cityHealthPoint = cityHealthPoint;
            this.regionId = regionId;
        }
    }
}
