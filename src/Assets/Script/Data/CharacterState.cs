namespace Assets.Script.Data
{
    /// <summary>BaseCharacter.ActiveState values; the Leo marker compares them as plain ints (1 preparing, 2 active).</summary>
    public static class CharacterState
    {
        public const int Hide = 0;
        public const int MoveTo = 1;
        public const int Active = 2;
    }
}
