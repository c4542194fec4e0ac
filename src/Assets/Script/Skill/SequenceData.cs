/*
 * Carries one pending chain step from DisasterSequenceBase to
 * DisasterSequenceManager.CreateSequenceDisaster. OnCreateSequenceDisaster turns it into a
 * disaster from its type, endPosition, range, reduce, ids and multipliers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Skill
{
    /// <summary>
    /// One queued step of a disaster chain: the disaster to create, where, and after how many periods.
    /// </summary>
    public class SequenceData
    {
        public EDisasterType disasterType;
        /// <summary>
        /// Periods to wait; 0 for instant triggers, and only a positive value makes _Spread show
        /// the spread effect.
        /// </summary>
        public int delay;
        public Vector3 startPosition;
        public Vector3 endPosition;
        public List<Vector3> destPositionList;
        public float disasterWeight;
        public int disasterSequenceId;
        public int disasterUniqueId;
        public int blockId;
        public float spreadReduce;
        /// <summary>
        /// Hops left; each spread passes on the parent's value minus one, and spreading is refused
        /// at 0 or below.
        /// </summary>
        public int spreadRange;
        public float scaleIncreaseOnSpread;
        public float damageIncreaseOnSpread;
        public int spreadTimes;

        /// <summary>
        /// Chains to the main constructor with end equal to start and spreadTimes 0, then replaces
        /// the new empty list with the caller's list itself, not a copy.
        /// </summary>
        public SequenceData(EDisasterType type, int delay, Vector3 startPos, List<Vector3> destList, float weight, int sequenceId, int uniqueId,
            int blockId, float spreadReduce, int spreadRange, float scaleIncrease, float damageIncrease)
            : this(type, delay, startPos, startPos, weight, sequenceId, uniqueId, blockId, spreadReduce, spreadRange, scaleIncrease, damageIncrease, 0)
        {
            destPositionList = destList;
        }

        public SequenceData(EDisasterType type, int delay, Vector3 startPos, Vector3 endPos, float weight, int sequenceId, int uniqueId,
            int blockId, float spreadReduce, int spreadRange, float scaleIncrease, float damageIncrease, int spreadTimes)
        {
            disasterType = type;
            this.delay = delay;
            startPosition = startPos;
            endPosition = endPos;
            // The main constructor always starts an empty list, so destPositionList is never null
            // after it.
            destPositionList = new List<Vector3>();
            disasterWeight = weight;
            disasterSequenceId = sequenceId;
            disasterUniqueId = uniqueId;
            this.blockId = blockId;
            this.spreadReduce = spreadReduce;
            this.spreadRange = spreadRange;
            scaleIncreaseOnSpread = scaleIncrease;
            damageIncreaseOnSpread = damageIncrease;
            this.spreadTimes = spreadTimes;
        }
    }
}
