using UnityEngine;

namespace Assets.Script.Data
{
    /// <summary>The trade line of a RegionLink row, between its two regions' link points; on while the linked region (regionId) has a learnt import/export ability.</summary>
    public class RegionLinkLine : MonoBehaviour
    {
        public int regionId;
        protected bool _isTurnedOn;

        public bool IsTurnedOn
        {
            get { return _isTurnedOn; }
            set { _isTurnedOn = value; gameObject.SetActive(value); }
        }
    }
}
