using Assets.Script.Skill;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    /// <summary>Shows the damage a disaster deals as a short-lived "-n" label over the city icon.</summary>
    public class DisasterDamageVFXManager : MonoBehaviour
    {
        public float showTime = 1f;

        private int _count;

        public void Initialize()
        {
            _count = 0;
        }

        public void Reset()
        {
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }
        }

        public void PlayDisasterDamageVFXOnSourceIcon(DisasterBase disaster, long damage, int sourceId)
        {
            Panel_SourceBillboard billboard = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            SourceIcon icon = billboard != null ? billboard.GetSourceIcon(sourceId) : null;
            GameObject go = new GameObject("DamageInfo-" + (++_count));
            go.transform.SetParent(transform, false);
            if (icon != null)
            {
                go.transform.position = icon.transform.position;
            }
            go.AddComponent<Text>().text = "-" + damage;
            Destroy(go, showTime);
        }
    }
}
