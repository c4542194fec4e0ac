/*
 * Tsunami sequences add nothing of their own and rely entirely on the inherited base sequence
 * behaviour.
 */
using UnityEngine;

using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Cameras;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using Debug = UnityEngine.Debug;

namespace Assets.Script.Skill {
    public class DisasterSequenceTsunami : DisasterSequenceBase {

        public DisasterSequenceTsunami() {
        }
    }
}
