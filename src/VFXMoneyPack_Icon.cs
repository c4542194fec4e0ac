/*
 * Drives a fill effect on a money icon. While the game is GAME_ON, each frame adds the per-turn
 * rate times the frame time to the current amount. It then sets the icon material's fillAmount to
 * one minus the filled fraction of the maximum. OnReset sets the amounts and an empty start of
 * fillAmount 1, and OnShowHideIcon toggles visibility directly or through the disappear animator.
 * Serialize and Deserialize save and restore the amounts and the shown flag under numeric string
 * keys.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.SaveLoad;
using Assets.Script.Manager;

public class VFXMoneyPack_Icon : MonoBehaviour
{

    const float pi = 3.1415925f;
    public GameObject iconBg;
    public GameObject icon;
    public GameObject iconFg;
    public Animator disappearAnimator;

    public float iconMaskScaleMax = 1.5f;
    public float maxRingScale = 1f;
    public float minRingScale = 0.25f;
    public float maxAlpha = 1f;
    public float minAlpha = 0f;

    float sa = 1f;
    private Vector3 ringInitLocalScale = Vector3.one;

    float maxMoneyAmount;
    float currentMoneyAmount;
    float ringScaleDistance;
    float alphaDistance;
    float moneyPopupFlagValue;
    float moneyCounterPerTurn;
    float moneyCounter;
    float basicSpeed;

    bool _isShown;

    enum SaveLoadItem
    {
        MAXMONEYAMOUNT = 0,
        CURRENTMONEYAMOUNT,
        MONEYCOUNTERPERTURN,
        ISSHOWN,
    }

    /// <summary>
    /// Turns a save item into its numeric string, so MAXMONEYAMOUNT is stored under "0" and ISSHOWN
    /// under "3". Reordering the enum changes which saved value loads into which field.
    /// </summary>
    string T(SaveLoadItem item)
    {
        return ((int)item).ToString();
    }

    // Update is called once per frame
    void Update()
    {
        OnUpdate();
    }

    public void Initialize()
    {
        moneyCounter = 0;
        OnReset(0, 0, 0, 0);
    }

    public void OnUpdate()
    {
        // Nothing advances unless the game state is GAME_ON and the rate is above zero.
        if (TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_ON)
        {
            return;
        }

        if (moneyCounterPerTurn <= 0)
        {
            return;
        }
        // Truncates the frame time to whole milliseconds. For example, 0.0167 s becomes 16.7,
        // floors to 16 and gives 0.016; with a rate of 5, the amount then grows by 0.08.
        var truncatedDeltaTime = Mathf.FloorToInt(TimeManager.Instance.deltaTime * 1000) / 1000f;
        OnUpdateIcon(moneyCounterPerTurn * truncatedDeltaTime);
    }

    public void OnReset(float maxMoneyAmount, float currentMoneyAmount, float moneyPopupFlagValue, float moneyCounterPerTurn)
    {
        this.maxMoneyAmount = maxMoneyAmount;
        this.currentMoneyAmount = currentMoneyAmount;
        this.moneyCounterPerTurn = moneyCounterPerTurn;

        alphaDistance = maxAlpha - minAlpha;
        _isShown = false;
        _UpdateIconUV(1f);


    }

    public void OnUpdateRingSpeed(float moneyCounterPerTurn)
    {
        this.moneyCounterPerTurn = moneyCounterPerTurn;
    }

    public void OnUpdateIcon(float counterPerTurn)
    {
        currentMoneyAmount += counterPerTurn;

        float iconAlpha = 0f;
        // A maximum of zero or less leaves the fraction at 0, so fillAmount stays 1 instead of
        // dividing by zero. For example, max 10 and current 5 give 0.5, so fillAmount becomes 0.5.
        if (maxMoneyAmount > 0)
        {
            iconAlpha = Mathf.Clamp(currentMoneyAmount / maxMoneyAmount, 0, 1);
        }

        _UpdateIconUV(1 - iconAlpha);
    }

    public void OnShowHideIcon( bool isShow , bool isAnimated)
    {
        if (isShow == true)
        {
            // Acts only when hidden. It resets the scale to one and clears the disappear flag so
            // the icon can appear again.
            if (_isShown == false)
            {
                _isShown = true;
                gameObject.SetActive(true);
                transform.localScale = Vector3.one;
                disappearAnimator.SetBool("isDisappear", false);
            }
        }
        else
        {
            // An animated hide only sets the animator flag, so _isShown stays true and the object
            // stays active here.
            if (isAnimated)
            {
                if (_isShown == true)
                {
                    disappearAnimator.SetBool("isDisappear", true);
                }
            }
            else
            {
                _isShown = false;
                gameObject.SetActive(false);
            }
        }
    }

    public void DisableMeshRenderer()
    {
        // The true argument includes renderers on inactive children.
        MeshRenderer[] renders = this.gameObject.GetComponentsInChildren<MeshRenderer>(true);
        for (int i = 0; i < renders.Length; ++i)
        {
            renders[i].enabled = false;
        }
    }

    public void EnableMeshRenderer()
    {
        MeshRenderer[] renders = this.gameObject.GetComponentsInChildren<MeshRenderer>(true);
        for (int i = 0; i < renders.Length; ++i)
        {
            renders[i].enabled = true;
        }
    }

    #region ICoroutine Members

    private float _GetDynamicScale(float scaleRatio)
    {
        // Equals (cos(scaleRatio·pi) + sa) / 2. With sa = 1, a ratio of 0 gives 1 and a ratio of 1
        // gives 0.
        float value = scaleRatio * pi + pi / 2f;
        float t = (Mathf.Sin(value) + sa) / 2f;
        return t;
    }

    void _UpdateMask_Icon(float scale)
    {
        iconFg.transform.localScale = new Vector3(iconFg.transform.localScale.x, scale,
           iconFg.transform.localScale.z);
    }

    void _UpdateIconUV(float scale)
    {
        int fillAmountId = Shader.PropertyToID("fillAmount");
        // Accessing material gives this renderer its own material instance, so the fill change
        // does not reach other objects that share the asset.
        icon.GetComponent<MeshRenderer>().material.SetFloat(fillAmountId, scale);
    }
    #endregion ICoroutine Members

    public virtual Dictionary<string, object> Serialize(SerializationContext context)
    {
        var data = new Dictionary<string, object>();

        data[T(SaveLoadItem.MAXMONEYAMOUNT)] = maxMoneyAmount;
        data[T(SaveLoadItem.CURRENTMONEYAMOUNT)] = currentMoneyAmount;
        data[T(SaveLoadItem.MONEYCOUNTERPERTURN)] = moneyCounterPerTurn;
        data[T(SaveLoadItem.ISSHOWN)] = _isShown;

        return data;
    }

    public virtual void Deserialize(SerializationContext context, Dictionary<string, object> data)
    {
        // Each key must be present or the lookup throws. Convert accepts whatever boxed numeric or
        // boolean type the stored value comes back as.
        maxMoneyAmount = Convert.ToSingle(data[T(SaveLoadItem.MAXMONEYAMOUNT)]);
        currentMoneyAmount = Convert.ToSingle(data[T(SaveLoadItem.CURRENTMONEYAMOUNT)]);
        moneyCounterPerTurn = Convert.ToSingle(data[T(SaveLoadItem.MONEYCOUNTERPERTURN)]);
        _isShown = Convert.ToBoolean(data[T(SaveLoadItem.ISSHOWN)]);

        // A restored amount above zero reactivates the object.
        if(currentMoneyAmount > 0)
        {
            gameObject.SetActive(true);
        }
    }
}
