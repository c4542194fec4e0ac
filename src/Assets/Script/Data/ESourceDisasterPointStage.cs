/*
 * The disaster point stages of a city; Stage0 is the only one.
 */
namespace Assets.Script.Data
{
    public enum ESourceDisasterPointStage
    {
        Stage0,
    }
}
