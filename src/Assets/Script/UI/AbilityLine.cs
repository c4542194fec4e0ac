/*
 * Draws the map link for one ability from its UnlockConditions: Initialize rebuilds the
 * prerequisite list, and RefreshDisplay recomputes the lit state and the visibility.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Manager;

namespace Assets.Script.UI
{
    /// <summary>
    /// Link from an ability to its prerequisites; lit once a prerequisite is learnt, hidden for
    /// abilities without prerequisites.
    /// </summary>
    public class AbilityLine : MonoBehaviour
    {
        public int ID;
        [HideInInspector]
        public Panel_AbilityMap Parent;
        [HideInInspector]
        public Panel_Leo ParentLeo;
        public List<int> Prerequisites = new List<int>();
        public bool IsLit { get; private set; }

        public void Initialize()
        {
            // Cleared first so a second Initialize doesn't duplicate entries.
            Prerequisites.Clear();
            foreach (int id in AbilityManager.Instance.AbilityDictionary[ID].UnlockConditions)
            {
                // Zero entries are empty slots, not abilities.
                if (id != 0)
                {
                    Prerequisites.Add(id);
                }
            }
            RefreshDisplay();
        }

        public void RefreshDisplay()
        {
            // Any one learnt prerequisite is enough to light the line.
            IsLit = Prerequisites.Exists(id => AbilityManager.Instance.LearntAbilities.Contains(id));
            gameObject.SetActive(Prerequisites.Count > 0);
        }
    }
}
