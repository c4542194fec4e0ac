/*
 * Shared globe constants; earthRadius and disasterHeight hold the same value, and earthcenter is
 * the origin.
 */
using UnityEngine;

namespace Assets.Script.Data
{
    public class GameConstConfig
    {
        public const float earthRadius = 63.71f;
        public const float disasterHeight = 63.71f;
        public static Vector3 earthcenter = new Vector3(0f, 0f, 0f);
    }
}
