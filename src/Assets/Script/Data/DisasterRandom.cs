/*
 * A BaseDisaster subtype whose Initialize override is empty, so it does no setup of its own.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using Assets.Script.Skill.Atomic;
using Excalibur;
using Assets.Script.Manager;
using Assets.Script.Skill;

namespace Assets.Script.Data
{
    public class DisasterRandom : BaseDisaster
    {
        public override void Initialize()
        {
        }
    }
}
