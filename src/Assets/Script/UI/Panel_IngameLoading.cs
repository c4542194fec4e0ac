/*
 * Shows an animated loading indicator whose text cycles through one to four dots every half second
 * of real time; its Keep time type leaves the game state alone.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI {
public class Panel_IngameLoading : UIPanelBase {
    public Text text_progress;
    private float count;
    private int index;

    public override UIPanelType GetPanelType() {
		return UIPanelType.Ingame_loading;
	}
	public override UITimeType GetTimeType() {
		return UITimeType.Keep;
	}
    public override void OnShowPanel(){

    }

	// Update is called once per frame
    void Update() {
        // realtimeSinceStartup keeps the animation running while the game is paused. count starts
        // at 0, so the first frame after half a second updates the text at once.
        if (Time.realtimeSinceStartup - count > .5f) {
            count = Time.realtimeSinceStartup;
            switch(index) {
                case 0:
                    text_progress.text = ".";
                    break;
                case 1:
                    text_progress.text = "..";
                    break;
                case 2:
                    text_progress.text = "...";
                    break;
                case 3:
                    text_progress.text = "....";
                    break;
                default:
                    break;
            }
            // index cycles 0, 1, 2, 3, 0, giving one to four dots.
            index = ++index % 4;
        }
	}
    public override void OnHidePanel() { 
    }
}
}
