/*
 * Editor marker for a region node. It stores regionId and a disaster list and draws its color as a
 * flat gizmo square, adding a larger white wire square while selected.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.GamePlay;
using Assets.Script.Skill.Atomic;
using Assets.Script.Skill;

namespace Assets.Script.Data
{
    public class DamageNode : MonoBehaviour
    {
        private readonly float DISPLAY_SCALE = 20.0f;

        [SerializeField]
        public int regionId = -1;
        [HideInInspector]
        public List<EDisasterType> disasters;
        [HideInInspector]
        public Color color = Color.green;

        public void OnDrawGizmos()
        {
            // With localToWorldMatrix the squares follow the node's position, rotation and scale,
            // so the sizes below are local units.
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.color = color;
            Vector3 center = Vector3.zero;
            center.y = 0.03f;
            Gizmos.DrawCube(center, new Vector3(1.4f, 0.01f, 1.4f));
        }

        public void OnDrawGizmosSelected()
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.color = color;
            Vector3 center = Vector3.zero;
            center.y = 0.03f;
            Gizmos.DrawCube(center, new Vector3(1.4f, 0.01f, 1.4f));
            Gizmos.color = Color.white;
            Gizmos.DrawWireCube(Vector3.zero, new Vector3(3f, 0.01f, 3f));
        }
    }
}
