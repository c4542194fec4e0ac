namespace Assets.Script.Data
{
    /// <summary>The player's own character; it moves like any BaseCharacter with the evil moving limit.</summary>
    public class CharacterPlayer : BaseCharacter
    {
    }
}
