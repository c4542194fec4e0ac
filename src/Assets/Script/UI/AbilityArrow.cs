using UnityEngine;
using Assets.Script.Manager;

namespace Assets.Script.UI
{
    /// <summary>Arrow of the ability map that appears once its ability (ID) is learnt.</summary>
    public class AbilityArrow : MonoBehaviour
    {
        public int ID;

        public void RefreshDisplay()
        {
            gameObject.SetActive(AbilityManager.Instance.LearntAbilities.Contains(ID));
        }
    }
}
