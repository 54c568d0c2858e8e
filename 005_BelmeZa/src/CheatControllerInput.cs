/*
 * Reads the keys each frame and drives the DisplayUGui on the same object. Checks run in a fixed
 * order: category keys, then line keys, then submit press, then submit release. So only one kind
 * of key is handled per frame. m_SelectedLine is the only state kept, and a category change resets
 * it.
 */
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Keyboard/controller navigation of the cheat console it sits beside: up/down select a line,
    /// left/right change category, submit presses the selected line's OK button.
    /// </summary>
    public class CheatControllerInput : MonoBehaviour
    {
        public KeyCode m_UpKey = KeyCode.UpArrow;
        public KeyCode m_DownKey = KeyCode.DownArrow;
        public KeyCode m_PreviousKey = KeyCode.LeftArrow;
        public KeyCode m_NextKey = KeyCode.RightArrow;
        public KeyCode m_SubmitKey = KeyCode.Return;

        private DisplayUGui m_Display;
        private int m_SelectedLine;

        private void Start()
        {
            // Fetched once in Start. Update uses it every frame, so the display component must be
            // on this object.
            m_Display = GetComponent<DisplayUGui>();
        }

        private void Update()
        {
            int count = m_Display.GetCheatLineDisplayCount();
            if (count == 0)
            {
                // With no lines shown, no key is handled, including submit release.
                return;
            }

            if (Input.GetKeyDown(m_PreviousKey) || Input.GetKeyDown(m_NextKey))
            {
                // If both keys go down in the same frame, next wins.
                m_Display.OnSectionChangePressed(Input.GetKeyDown(m_NextKey) ? 1 : -1);
                m_SelectedLine = 0;
                Select();
            }
            else if (Input.GetKeyDown(m_UpKey) || Input.GetKeyDown(m_DownKey))
            {
                // Adding count-1 steps back without going negative: with 5 lines, up from 0 gives
                // (0+4)%5 = 4, and down from 4 gives 0.
                m_SelectedLine = (m_SelectedLine + (Input.GetKeyDown(m_DownKey) ? 1 : count - 1)) % count;
                Select();
            }
            else if (Input.GetKeyDown(m_SubmitKey))
            {
                // The selection colour is set on press and reverted when the key is released.
                m_Display.ToggleSelectionColor(true);
                var line = m_Display.GetCheatLineDisplay(m_SelectedLine);
                // Lines with a hidden OK button, such as argument lines, are not run.
                if (line.m_OkButton.gameObject.activeSelf)
                {
                    line.m_OkButton.onClick.Invoke();
                }
            }
            else if (Input.GetKeyUp(m_SubmitKey))
            {
                m_Display.RevertSelectionColor();
            }
        }

        private void Select()
        {
            // Clamped because the new category may have fewer lines than the previous one.
            m_SelectedLine = Mathf.Min(m_SelectedLine, m_Display.GetCheatLineDisplayCount() - 1);
            m_Display.RepositionSelectionImage(DisplayUGui.ESelectionState.EselectionCheat, m_SelectedLine);
            m_Display.RepositionScrollRect(m_SelectedLine);
        }
    }
}
