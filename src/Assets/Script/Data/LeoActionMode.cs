namespace Assets.Script.Data
{
    /// <summary>Values of WorldManager.PM_LeoActionMode (an int; the Leo markers switch on the numbers).</summary>
    public static class LeoActionMode
    {
        public const int CleanCarbon = 1;
        public const int Awareness = 2;
        public const int Lab = 3;
        public const int Terminator = 4;
    }
}
