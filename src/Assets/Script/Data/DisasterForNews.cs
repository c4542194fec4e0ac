/*
 * Plain data holder pairing a disaster's uId and type with a display name that defaults to empty.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using Assets.Script.Skill.Atomic;
using Excalibur;
using Assets.Script.Manager;
using Assets.Script.Skill;

namespace Assets.Script.Data
{
    public class DisasterForNews
    {
        public int uId;
        public EDisasterType type;
        public string uName = string.Empty;
    }
}
