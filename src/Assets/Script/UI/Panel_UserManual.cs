namespace Assets.Script.UI
{
    /// <summary>The user manual, opened from difficulty select and the settings; closed by its button.</summary>
    public class Panel_UserManual : UIPanelBase
    {
        public override UIPanelType GetPanelType()
        {
            return UIPanelType.User_Manual;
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

        public void OnClickClose()
        {
            SoundManager.PlaySFX("ui_close");
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
        }
    }
}
