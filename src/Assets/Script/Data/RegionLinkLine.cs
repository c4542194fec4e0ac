using UnityEngine;

namespace Assets.Script.Data
{
    /// <summary>The trade line from a region to its harbor; on while the region has a learnt import/export ability.</summary>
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
