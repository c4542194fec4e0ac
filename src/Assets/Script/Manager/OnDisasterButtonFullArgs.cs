using System;

namespace Assets.Script.Manager
{
    /// <summary>The disaster gauge is full.</summary>
    public class OnDisasterButtonFullArgs : EventArgs
    {
    }
}
