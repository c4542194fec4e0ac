/*
 * Serializable set of Inspector references for one region's name text, bar images and count text,
 * with a region id limited to 1–6.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    [Serializable]
    public class DescriptionPanelCCP
    {
        [Range(1, 6)]
        public int regionId;
        public Text regionName;
        public Image barBackground;
        public Image barForeground;
        public Text labCount;
    }
}
