/*
 * Another BaseDisaster subtype whose empty Initialize override adds no setup of its own.
 */
using UnityEngine;
using Assets.Script.Skill.Atomic;
using Excalibur;
using Assets.Script.Plugin.Models;
using Assets.Script.GamePlay;
using Assets.Script.Skill;

namespace Assets.Script.Data
{
    public class DisasterSuper : BaseDisaster
    {
        public override void Initialize()
        {
        }
    }
}
