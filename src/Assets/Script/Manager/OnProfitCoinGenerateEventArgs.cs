using System;

namespace Assets.Script.Manager
{
    /// <summary>A profit coin appeared.</summary>
    public class OnProfitCoinGenerateEventArgs : EventArgs
    {
    }
}
