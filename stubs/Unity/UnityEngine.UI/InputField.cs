// Plain stand-in for Unity's UnityEngine.UI.InputField: on a phone, activating it opens the on-screen keyboard; its text follows the keyboard and onEndEdit fires when the keyboard is done.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        string m_Text = string.Empty;
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        TouchScreenKeyboard m_Keyboard;
        string m_OriginalText;

        public void DeactivateInputField()
        {
            if (m_Keyboard == null)
                return;
            m_Keyboard = null;
            onEndEdit.Invoke(m_Text);
        }

        protected virtual void LateUpdate()
        {
            if (m_Keyboard == null)
                return;
            if (m_Keyboard.wasCanceled)
                m_Text = m_OriginalText;
            else if (m_Keyboard.text != null)
                m_Text = m_Keyboard.text;
            if (m_Keyboard.done || m_Keyboard.wasCanceled)
                DeactivateInputField();
        }
    }
}
