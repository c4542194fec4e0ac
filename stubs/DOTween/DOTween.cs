// Stand-in for the DOTween tweening plug-in (DG.Tweening; not available here). The game only imports its namespaces
// (DG, DG.Tweening) and calls none of its members, so this holds the namespace and nothing more.
namespace DG.Tweening
{
    public static class DOTween { }
}
