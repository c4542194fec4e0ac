/*
 * Shows the shop for buying the red planet currency, building one button for each product in
 * RedPlanetShopConfig. On each showing, the first Update shows a click-blocking overlay and starts
 * IAPMgr initialization. The overlay animates dots until the callback either builds the items or,
 * on failure, returns to the scenario select popup. A product click shows the overlay again until
 * the purchase callback arrives. The displayed currency count is refreshed on every frame and
 * after a successful purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Localization;
using Assets.Script.Manager.General;
using Assets.Script.Manager;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.UI
{
    public class Panel_RedPlanet_Shop : UIPanelBase
    {
        public GameObject ItemSample;
        public GridLayoutGroup Grid;
        public Text CurrentRPNumber;
        public GameObject ClickAvoid;
        public Text text_progress;

        /// <summary>
        /// index cycles 0 to 3 to choose the dot text; count is the real time of the last dot
        /// change.
        /// </summary>
        int index = 0;
        float count;
        /// <summary>
        /// Set in OnShowPanel so that initialization starts in the next Update instead of inside
        /// the show call.
        /// </summary>
        bool m_bFirstFrame = false;
        bool m_bFirstShow = true;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.RedPlanetShop;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.Keep;
        }

        public override void OnShowPanel()
        {
            CurrentRPNumber.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();

            m_bFirstFrame = true;
        }

        /// <summary>
        /// On failure the shop is closed and the scenario select popup is shown instead, so no
        /// items are built.
        /// </summary>
        void OnIAPInitialized(bool bSuccess)
        {
            if (!bSuccess)
            {
                UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
                UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Scenario_Select, true);
                return;
            }

            // Creates one clone of ItemSample for each config entry; the entry key is also the
            // product ID used to read the store metadata.
            foreach (var itemData in Singleton<RedPlanetShopConfig>.Instance.AllData)
            {
                RedPlanetShopItem item = itemData.Value;

                GameObject a_goItem = Instantiate(ItemSample);
                a_goItem.SetActive(true);
                a_goItem.transform.SetParent(Grid.transform);
                a_goItem.transform.localScale = Vector3.one;
                a_goItem.transform.localPosition = Vector3.zero;
                // item is declared inside the loop, so each button's listener captures its own
                // product ID.
                a_goItem.GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickProduct(item.Red_Planet_Product_ID);
                });

                Text a_TextDesc = a_goItem.transform.FindChild("Text_description").GetComponent<Text>();
                Text a_TextPrice = a_goItem.transform.FindChild("Text_price").GetComponent<Text>();
                Image a_ImageToken = a_goItem.transform.FindChild("icon_token").GetComponent<Image>();
                string FormatText = LocalizationManager.Instance.GetText("LOC_IAP_Purchase_Page_Object");
                a_TextDesc.text = string.Format(FormatText, item.Red_Planet_Number); ;
                // The price shown is the store's localized price string, not a value from the
                // config.
                var productMD = Singleton<IAPMgr>.Instance.GetProductMetadata(itemData.Key);
                a_TextPrice.text = productMD.localizedPriceString;
                a_ImageToken.sprite = Resources.Load<Sprite>("UI_Image/Page_IAP/" + item.Picture);
            }

            // Hiding the overlay is what allows clicks on the newly built items.
            ClickAvoid.SetActive(false);
        }

        #region Private
        void Update()
        {
            if (m_bFirstFrame)
            {
                ClickAvoid.SetActive(true);
                Singleton<IAPMgr>.Instance.Initialize(OnIAPInitialized);

                m_bFirstFrame = false;
            }

            // Uses real time, so the dots keep moving when the time scale is zero: the text
            // changes once every 0.5 s while the overlay is active.
            if (ClickAvoid.activeSelf && Time.realtimeSinceStartup - count > 0.5f)
            {
                count = Time.realtimeSinceStartup;

                switch (index)
                {
                    case 0:
                        text_progress.text = ".";
                        break;
                    case 1:
                        text_progress.text = "..";
                        break;
                    case 2:
                        text_progress.text = "...";
                        break;
                    case 3:
                        text_progress.text = "....";
                        break;
                }

                // Wraps 3 back to 0, so the text goes ".", "..", "...", "...." and then starts
                // over.
                index++;
                index %= 4;
            }

            // IAPMgr is updated every frame from here, whether or not the overlay is shown.
            Singleton<IAPMgr>.Instance.Update();

            CurrentRPNumber.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();
        }

        public void OnClickBack()
        {
            SoundManager.PlaySFX("ui_click_cancel");

            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
            UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Scenario_Select, true);
        }

        /// <summary>
        /// The overlay blocks further clicks until OnBuyResult hides it.
        /// </summary>
        public void OnClickProduct(string strProductId)
        {
            ClickAvoid.SetActive(true);

            Singleton<IAPMgr>.Instance.Buy(strProductId, OnBuyResult);
        }

        public void OnBuyResult(string strProductId, string errorCode, UnityEngine.Purchasing.PurchaseEventArgs e)
        {
            ClickAvoid.SetActive(false);

            // A null or empty errorCode means success; on any error only the overlay is removed.
            if (string.IsNullOrEmpty(errorCode))
            {
                CurrentRPNumber.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();
            }
        }

        #endregion

        /// <summary>
        /// Asks UIGeneralManager to destroy the panel on hide, rather than keeping its built items.
        /// </summary>
        public override void OnHidePanel()
        {
            UIGeneralManager.Instance.DestroyPanel(GetPanelType());
        }
    }
}
