namespace Assets.Script.UI
{
    /// <summary>A message box seen through its click handler (Panel_Settings keeps the box returned by MessageBox as one).</summary>
    public class MessageBoxEvent
    {
        private readonly Panel_PopUpMessageBox m_box;

        private MessageBoxEvent(Panel_PopUpMessageBox box)
        {
            m_box = box;
        }

        public static implicit operator MessageBoxEvent(Panel_PopUpMessageBox box)
        {
            return box == null ? null : new MessageBoxEvent(box);
        }

        public Panel_PopUpMessageBox.DelegateOnButtonClick onButtonClick
        {
            get { return m_box.onButtonClick; }
            set { m_box.onButtonClick = value; }
        }
    }
}
