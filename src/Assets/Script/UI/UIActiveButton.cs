using UnityEngine.UI;

namespace Assets.Script.UI
{
    /// <summary>Learn/unlearn button of the ability pages, showing the cost in dark force points.</summary>
    public class UIActiveButton : Button
    {
        public Text CostText;
        public Text Text;
        public Image DarkForceIcon;
    }
}
