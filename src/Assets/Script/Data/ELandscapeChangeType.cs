/*
 * The ways a block's landscape can change; Region uses DESTROY.
 */
namespace Assets.Script.Data
{
    public enum ELandscapeChangeType
    {
        DESTROY,
        NORMAL,
        DESERT,
        SEA,
    }
}
