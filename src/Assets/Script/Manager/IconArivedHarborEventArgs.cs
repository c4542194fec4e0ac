using System;

namespace Assets.Script.Manager
{
    /// <summary>A coin or bubble icon reached a harbor of a region.</summary>
    public class IconArivedHarborEventArgs : EventArgs
    {
        public int regionId;

        public IconArivedHarborEventArgs(int regionId)
        {
            this.regionId = regionId;
        }
    }
}
