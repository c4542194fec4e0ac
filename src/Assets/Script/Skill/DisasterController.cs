/*
 * Moves one disaster along a list of stops on the globe and reacts to taps on it. Move stores the
 * route and resets progress. Update then advances a 0-to-1 progress value each frame while the
 * game is running, and at each stop _OnReachStop moves the disaster to that stop's block and fires
 * the block's disaster sequence. Serialize keeps only the route and the stop index, and
 * Deserialize rebuilds the movement from the present position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.SaveLoad;
using Assets.Script.UI;
using Assets.Script.Utilities;

namespace Assets.Script.Skill
{
    /// <summary>
    /// Input and movement of one disaster: a tap selects it and opens its info panel; Move sends it
    /// along a track of positions over the globe, changing its block at each stop, where the
    /// block's landscape may set off a follow-on (a hurricane floods crops).
    /// </summary>
    public class DisasterController : MonoBehaviour
    {
        public float moveSpeed = 1f;

        private DisasterBase _disaster;
        private List<Vector3> _route = new List<Vector3>();
        private int _routeIndex;
        private Vector3 _from;
        private float _progress;
        private GameObject _track;

        public void OnInit(InputListener listener, int uid, DisasterBase disaster)
        {
            _disaster = disaster;
            // Removing before adding keeps exactly one subscription when OnInit runs again, as
            // Deserialize does for a restored disaster.
            listener.onPointerClick -= _OnClickDisaster;
            listener.onPointerClick += _OnClickDisaster;
        }

        private void _OnClickDisaster(PointerEventData data)
        {
            DisasterManager.Instance.selectedDisaster = _disaster;
            Panel_DisasterInfo panel = UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo) as Panel_DisasterInfo;
            if (panel != null)
            {
                // A disaster that is not yet enhanced opens the panel in First mode, and an
                // enhanced one opens it in Normal mode.
                panel.SetInfo(_disaster.enhanced ? Panel_DisasterInfo.EMode.Normal : Panel_DisasterInfo.EMode.First, _disaster);
            }
        }

        public void Move(DisasterBase disaster, Vector3 start, List<Vector3> route)
        {
            _disaster = disaster;
            _route = new List<Vector3>(route);
            _routeIndex = 0;
            _progress = 0f;
            _from = start;
            disaster.transform.position = start;
            // The track object is made once per controller and reused by later Move calls until
            // DestroyDisasterTrack removes it.
            if (_track == null)
            {
                _track = new GameObject("DisasterTrack_" + disaster.UniqueId);
                _track.transform.SetParent(DisasterManager.Instance.DisasterTrackRoot, false);
            }
        }

        public void DestroyDisasterTrack(int uid)
        {
            if (_track != null)
            {
                Destroy(_track);
                _track = null;
            }
            // An empty route makes Update return at once, so the disaster stops moving.
            _route.Clear();
            _routeIndex = 0;
        }

        /// <summary>Travels moveSpeed stops per game period (TimeManager.deltaTime counts periods).</summary>
        void Update()
        {
            if (_disaster == null || _routeIndex >= _route.Count || TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_ON)
            {
                return;
            }
            // Example: moveSpeed 1, velocity 0.5 and deltaTime 0.1 add 0.05 per frame, so one stop
            // takes 20 frames.
            _progress += moveSpeed * _disaster.velocity * TimeManager.Instance.deltaTime;
            Vector3 center = GameConstConfig.earthcenter;
            // Interpolating directions from the earth centre and then normalizing keeps the
            // disaster at disasterHeight from the centre along an arc. Vector3.Lerp clamps t to 1,
            // so an overshooting frame lands exactly on the stop.
            Vector3 dir = Vector3.Lerp(_from - center, _route[_routeIndex] - center, _progress);
            transform.position = center + dir.normalized * GameConstConfig.disasterHeight;
            transform.LookAt(center);
            if (_progress >= 1f)
            {
                _OnReachStop(_route[_routeIndex]);
                _from = _route[_routeIndex];
                // Progress beyond 1 from the last frame is dropped, and the next leg starts from
                // the stop just reached.
                _progress = 0f;
                _routeIndex++;
            }
        }

        /// <summary>The disaster now sits on the block of this stop.</summary>
        private void _OnReachStop(Vector3 stop)
        {
            foreach (Block block in WorldManager.Instance.GetBlockDictionary().Values)
            {
                // A block matches when it lies within 0.1 units of the stop (squared distance
                // below 0.01); only the first match is used, and with no match the block stays
                // unchanged.
                if ((block.transform.position - stop).sqrMagnitude < 0.01f)
                {
                    // A stop on the block the disaster already holds changes nothing, so the
                    // sequence does not fire twice for one block.
                    if (block != _disaster.affectBlock)
                    {
                        if (_disaster.affectBlock != null)
                        {
                            _disaster.affectBlock.RemoveActiveDisasterInList(_disaster.UniqueId);
                        }
                        _disaster.affectBlock = block;
                        block.InsertActiveDisasterInList(_disaster.UniqueId);
                        _disaster.CheckAffectedBlock(block);
                        StaticDataManager tables = StaticDataManager.Instance;
                        DisasterSequenceManager.Instance.GetSequenceControlDictionary()[_disaster.type].TriggerDisasterInBlock(
                            tables.Get<DisasterSequenceInsideBlockStatic>((int)_disaster.type), block, _disaster, stop,
                            tables.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine), 0, true);
                    }
                    return;
                }
            }
        }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            List<object> route = new List<object>();
            foreach (Vector3 p in _route)
            {
                // Each point is stored as a JsonUtility string such as {"x":1.0,"y":2.0,"z":3.0},
                // which Json.Serialize then writes as quoted text.
                route.Add(JsonUtility.ToJson(p));
            }
            // Progress and the leg's start point are not kept, so after a load the current leg
            // restarts from wherever the object is at that moment.
            return new Dictionary<string, object>() { { "0", route }, { "1", _routeIndex } };
        }

        /// <summary>Restores the track and wires the tap again, since a loaded disaster does not run OnStart.</summary>
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            DisasterBase disaster = GetComponent<DisasterBase>();
            OnInit(InputListener.Get(gameObject), disaster.UniqueId, disaster);
            List<object> route = data["0"] as List<object>;
            List<Vector3> points = new List<Vector3>();
            for (int i = 0; route != null && i < route.Count; i++)
            {
                points.Add((Vector3)JsonUtility.FromJson(route[i] as string, typeof(Vector3)));
            }
            if (points.Count > 0)
            {
                Move(disaster, transform.position, points);
                // The index is set after Move, because Move resets it to 0. The saved value reads
                // back from JSON as a long, so it is converted with Convert.ToInt32.
                _routeIndex = Convert.ToInt32(data["1"]);
            }
        }
    }
}
