/*
 * A BaseNews subtype whose Initialize sets NeedShowPanel, so this news item needs its panel shown.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using Assets.Script.Skill.Atomic;
using Excalibur;
using Assets.Script.Manager;
using Assets.Script.Skill;

namespace Assets.Script.Data
{
    public class HintPopup : BaseNews
    {
        public override void Initialize()
        {
            NeedShowPanel = true;
        }
    }
}
