/*
 * War sequences add no behaviour of their own and use the inherited base disaster sequence logic
 * unchanged.
 */
using UnityEngine;

using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Cameras;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using Debug = UnityEngine.Debug;

namespace Assets.Script.Skill {
    public class DisasterSequenceWar : DisasterSequenceBase {

        public DisasterSequenceWar() {
        }
    }
}
