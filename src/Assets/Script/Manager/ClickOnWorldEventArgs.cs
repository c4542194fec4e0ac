using System;

namespace Assets.Script.Manager
{
    /// <summary>A click on the world map (index of the clicked region).</summary>
    public class ClickOnWorldEventArgs : EventArgs
    {
        public int index;

        public ClickOnWorldEventArgs(int index)
        {
            this.index = index;
        }
    }
}
