using System;

namespace Assets.Script.Manager
{
    /// <summary>Leo was weakened.</summary>
    public class LeoWeakEventArgs : EventArgs
    {
    }
}
