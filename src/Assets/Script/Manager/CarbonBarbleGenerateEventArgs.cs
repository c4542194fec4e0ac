using System;

namespace Assets.Script.Manager
{
    /// <summary>A CO2 bubble appeared on an icon.</summary>
    public class CarbonBarbleGenerateEventArgs : EventArgs
    {
        public int iconId;

        public CarbonBarbleGenerateEventArgs(int iconId)
        {
            this.iconId = iconId;
        }
    }
}
