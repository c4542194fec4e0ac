/*
 * A clickable coin that pays out by itself once more than DestroyTime game-time units have passed
 * since GenerateGameTime. On expiry FixedUpdate plays a sound and credits ParentRegion with either
 * one coin for harborId or a combo amount. It then spawns a matching collect effect at the coin's
 * position, adds the same value to DarkForceManager and returns the coin to SimpleObjectPool.
 * Clicking instead hands the coin to ParentRegion.RemoveCoinById. The spawner must set
 * ParentRegion, GenerateGameTime and harborId before the first FixedUpdate.
 */
using UnityEngine;
using Assets.Script.Utilities;
using Assets.Script.Manager;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;

namespace Assets.Script.Data
{
    public class CurrencyCoin : MonoBehaviour
    {
        public int DestroyTime = 5;
        [HideInInspector]
        public Region ParentRegion = null;
        [HideInInspector]
        public int GenerateGameTime = 0;
        [HideInInspector]
        public int harborId = -1;
        public int comboProfit;
        public GameObject GoldMesh;

        void Start()
        {
            // Click events come from an InputListener added at runtime, not from an Inspector
            // reference.
            var inputListener = gameObject.AddComponent<InputListener>();
            inputListener.onPointerClick += OnPointerClick;
        }

        void FixedUpdate()
        {            
            if (gameObject != null && gameObject.activeSelf == false) return;

            // Example: GenerateGameTime 100 and DestroyTime 5 pay out first at gameTime 106, since
            // the difference must exceed 5.
            if (TimeManager.Instance.gameTime - GenerateGameTime > DestroyTime)
            {
                SoundManager.PlayCoinFireSFX(ESFXType.COIN_IN);

                // A comboProfit of zero marks a normal coin worth OneCoinValue; any other value is
                // paid out whole as a combo.
                if (comboProfit == 0)
                { 
                    ParentRegion.OnCollectOneCoin(harborId);
                    GameObject oCollectObj = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COIN_COLLECT_NORMAL);
                    oCollectObj.transform.position = gameObject.transform.position;
                    DarkForceManager.Instance.IncreaseDFP((int)WorldManager.Instance.OneCoinValue);
                    SimpleObjectPool.Instance.RecycleObject(gameObject);
                }
                else
                {
                    ParentRegion.OnCollectComboCoin(comboProfit);
                    GameObject oCollectObj = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COIN_COLLECT_COMBO);
                    oCollectObj.transform.position = gameObject.transform.position;
                    DarkForceManager.Instance.IncreaseDFP(comboProfit);
                    SimpleObjectPool.Instance.RecycleObject(gameObject);
                }
            }
        }

        void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            ParentRegion.RemoveCoinById(this);
        }
    }
}
