/*
 * Holds thirteen prefab references for disaster and weather effects, each assigned in the Unity
 * Inspector through a private serialized field. The class declares no methods, so nothing in it
 * instantiates or reads these prefabs. Any code that needs them has to get them from this
 * component once the scene has loaded.
 */
using Assets.Script.UI;
using Assets.Script.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.TestScripts
{
    public class Test_DebugCanvas : MonoBehaviour
    {
        [SerializeField]
        private GameObject _coldPrefab;
        [SerializeField]
        private GameObject _debrisFlowPrefab;
        [SerializeField]
        private GameObject _droughtPrefab;
        [SerializeField]
        private GameObject _faminePrefab;
        [SerializeField]
        private GameObject _floodPrefab;
        [SerializeField]
        private GameObject _hotPrefab;
        [SerializeField]
        private GameObject _pestilencePrefab;
        [SerializeField]
        private GameObject _riotPrefab;
        [SerializeField]
        private GameObject _sandStormPrefab;
        [SerializeField]
        private GameObject _typhoonPrefab;
        [SerializeField]
        private GameObject _warPrefab;
        [SerializeField]
        private GameObject _wildFirePrefab;
        [SerializeField]
        private GameObject _hotAirPrefab;
    }
}
