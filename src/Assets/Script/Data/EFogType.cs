/*
 * The kinds of fog overlay: essential, highlight and hint.
 */
namespace Assets.Script.Data
{
    public enum EFogType
    {
        FOG_ESSENTIAL,
        FOG_HIGHLIGTH,
        FOG_HINT,
    }
}
