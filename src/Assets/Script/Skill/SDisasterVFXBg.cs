using System;
using UnityEngine;

namespace Assets.Script.Skill
{
    /// <summary>Inspector entry of DisasterManager: look of one disaster type on the map.</summary>
    [Serializable]
    public class SDisasterVFXBg
    {
        public EDisasterType type;
        public Color highlightColor = Color.white;
        public Sprite hintIcon;
    }
}
