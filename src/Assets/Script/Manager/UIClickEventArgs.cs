using System;

namespace Assets.Script.Manager
{
    /// <summary>A click on the UI.</summary>
    public class UIClickEventArgs : EventArgs
    {
    }
}
