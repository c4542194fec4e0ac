/*
 * A share prompt whose two buttons each play a sound and then hide the panel through
 * UIGeneralManager; the share button first starts the Facebook login-and-share flow on
 * SocialManager.
 */
using Assets.ServiceSocial;

namespace Assets.Script.UI
{
    /// <summary>Offered by CWFacebook.Share to a logged-out player: log in to Facebook and share, or close.</summary>
    public class Panel_SocialShare : UIPanelBase
    {
        public override UIPanelType GetPanelType()
        {
            return UIPanelType.SocialShare;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.Keep;
        }

        public override void OnShowPanel()
        {
        }

        public override void OnHidePanel()
        {
        }

        public void OnClickShare()
        {
            SoundManager.PlaySFX("ui_general_click");
            // The login flow is started before the panel hides.
            SocialManager.Instance.facebook.OnLoginAndShare();
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
        }

        public void OnClickClose()
        {
            SoundManager.PlaySFX("ui_close");
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
        }
    }
}
