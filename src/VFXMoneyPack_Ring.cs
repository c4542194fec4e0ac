/*
 * Animates an expanding, fading ring and returns its object to a pool when done. Initialize
 * records the ring's starting scale and zeroes the counter. Each frame while the game is GAME_ON,
 * the counter grows by basicSpeed times the frame time. Its fraction of duration moves the ring's
 * scale from minRingScale up to maxRingScale and its alpha from maxAlpha down to minAlpha. When
 * the ring reaches full scale or zero alpha, SimpleObjectPool recycles the object.
 */
using UnityEngine;

using Assets.Script.SaveLoad;
using Assets.Script.Manager;
using Assets.Script.Utilities;

public class VFXMoneyPack_Ring : MonoBehaviour
{

    const float pi = 3.1415925f;
    public GameObject icon;
    public GameObject ring;

    public float maxRingScale = 1f;
    public float minRingScale = 0.25f;
    public float maxAlpha = 1f;
    public float minAlpha = 0f;

    float sa = 1f;
    private Vector3 ringInitLocalScale = Vector3.one;

    float maxMoneyAmount;
    float currentMoneyAmount;
    float ringScaleDistance;
    float ringAlphaDistance;
    float moneyPopupFlagValue;
    float moneyCounterPerTurn;
    float moneyCounter;
    public float basicSpeed = 1f;
    public int duration = 5;

    // Update is called once per frame
    void Update()
    {
        OnUpdate();
    }

    public void Initialize()
    {
        // Must run before any scaling, because every later scale multiplies this captured local
        // scale.
        ringInitLocalScale = ring.transform.localScale;
        moneyCounter = 0;
        OnReset(0, 0, 0, 0);
    }

    public void OnUpdate()
    {
        if (TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_ON)
        {
            return;
        }

        OnUpdateRingScale(basicSpeed * TimeManager.Instance.deltaTime);
    }

    public void OnReset(float maxMoneyAmount, float currentMoneyAmount, float moneyPopupFlagValue, float moneyCounterPerTurn)
    {
        this.maxMoneyAmount = maxMoneyAmount;
        this.currentMoneyAmount = currentMoneyAmount;
        this.moneyPopupFlagValue = moneyPopupFlagValue;
        this.moneyCounterPerTurn = moneyCounterPerTurn;

        ringScaleDistance = maxRingScale - minRingScale;
        ringAlphaDistance = maxAlpha - minAlpha;

        // After a reset the ring sits at minimum alpha and maximum scale until the first update
        // recomputes both from the counter. Only Initialize zeroes the counter.
        _UpdateAlpha_Ring(minAlpha);
        _UpdateScale_Ring(maxRingScale);
    }

    public void CreateVFX()
    {

    }

    public void OnUpdateRingSpeed(float moneyCounterPerTurn)
    {
        this.moneyCounterPerTurn = moneyCounterPerTurn;
        Debug.Log("moneyCounterPerTurn: " + moneyCounterPerTurn);
        Debug.Log("VFXMoneyPack: " + (moneyCounter / moneyPopupFlagValue));
    }

    public void OnUpdateRingScale(float counterPerTurn)
    {
        moneyCounter += counterPerTurn;
        currentMoneyAmount += counterPerTurn;

        // Example with duration 5, basicSpeed 1 and the default limits: after 2.5 s the ratio is
        // 0.5, giving alpha 0.5 and scale 0.625. At 5 s alpha reaches 0 and scale reaches 1.
        float animationRatio = moneyCounter / duration;
        animationRatio = Mathf.Clamp(animationRatio, 0, 1);

        float ratio = 1f - currentMoneyAmount / maxMoneyAmount;


        float ringAlpha = (1 - animationRatio) * ringAlphaDistance + minAlpha;
        float ringScale = animationRatio * ringScaleDistance + minRingScale;

        _UpdateScale_Ring(ringScale);
        _UpdateAlpha_Ring(ringAlpha);

        // With the default limits, both conditions become true together once the ratio reaches 1.
        if(ringScale >= maxRingScale || ringAlpha <= 0)
        {
            SimpleObjectPool.Instance.RecycleObject(gameObject);
            return;
        }
    }

    #region ICoroutine Members

    private float _GetDynamicScale(float scaleRatio)
    {
        float value = scaleRatio * pi + pi / 2f;
        float t = (Mathf.Sin(value) + sa) / 2f;
        return t;
    }

    void _UpdateAlpha_Icon(float iconAlpha)
    {
        Material mat = icon.GetComponent<MeshRenderer>().material;
        Color shaderColor = mat.color;
        mat.color = new Color(shaderColor.r, shaderColor.g, shaderColor.b, iconAlpha);
    }

    /// <summary>
    /// Keeps the material's RGB and replaces only the alpha.
    /// </summary>
    void _UpdateAlpha_Ring(float ringAlpha)
    {
        Material mat = ring.GetComponent<MeshRenderer>().material;
        Color shaderColor = mat.color;
        mat.color = new Color(shaderColor.r, shaderColor.g, shaderColor.b, ringAlpha);
    }

    void _UpdateScale_Ring(float ringScale)
    {
        // Multiplies each axis of the captured initial scale by the same factor, keeping the
        // ring's proportions.
        Vector3 scale = new Vector3(ringInitLocalScale.x * ringScale,
            ringInitLocalScale.y * ringScale, ringInitLocalScale.z * ringScale);
        ring.transform.localScale = scale;
    }

    public void DisableMeshRenderer()
    {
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
    #endregion ICoroutine Members

}
