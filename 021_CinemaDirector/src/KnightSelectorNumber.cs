/*
 * Shows or hides the knight-number sprite on this object's ImageIgloo. The component is fetched on
 * each call to SetKnightIndex.
 */
using UnityEngine;

public class KnightSelectorNumber : MonoBehaviour
{
    private ImageIgloo m_Number = null;

    public KnightSelectorNumber()
    {
    }

    private void Start()
    {
    }

    public void SetKnightIndex(int aKnightIndex)
    {
        m_Number = GetComponent<ImageIgloo>();

        // -1 hides the number, 0 shows sprite 01, and any other index shows sprite 02.
        if (aKnightIndex != -1)
        {
            m_Number.gameObject.SetActive(true);
            if (aKnightIndex == 0)
            {
                m_Number.ChangeSprite("UiNumKnightSelector_01_Ui");
            }
            else
            {
                m_Number.ChangeSprite("UiNumKnightSelector_02_Ui");
            }
        }
        else
        {
            m_Number.gameObject.SetActive(false);
        }
    }
}
