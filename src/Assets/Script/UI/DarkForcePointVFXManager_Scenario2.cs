namespace Assets.Script.UI
{
    /// <summary>Scenario2's dark force point effect (same behaviour; found as DarkForcePointVFXManager).</summary>
    public class DarkForcePointVFXManager_Scenario2 : DarkForcePointVFXManager
    {
    }
}
