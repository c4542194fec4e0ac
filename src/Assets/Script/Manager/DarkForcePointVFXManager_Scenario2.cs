namespace Assets.Script.Manager
{
    /// <summary>Scenario 2 coin flights; the phase-change coin showers run through the HUD.</summary>
    public class DarkForcePointVFXManager_Scenario2 : DarkForcePointVFXManager
    {
    }
}
