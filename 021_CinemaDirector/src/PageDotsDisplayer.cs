/*
 * Shows one page-indicator dot per page and marks the current one through each dot Animator's
 * State integer: 0 for the current page, 1 for the others.
 */
using System.Collections.Generic;
using UnityEngine;

public class PageDotsDisplayer : MonoBehaviour
{
    public const string ANIM_NAME = "State";

    public List<Animator> m_AnimatorList = new List<Animator>();

    private int m_CurrentPage = -1;

    /// <summary>
    /// aTotalPage is used as the last page index: dots 0 to aTotalPage inclusive are shown, so
    /// aTotalPage 2 shows three dots. aCurrentPage must be a valid index into m_AnimatorList.
    /// </summary>
    public void SetPageCount(int aCurrentPage, int aTotalPage)
    {
        if (m_CurrentPage != -1)
        {
            m_AnimatorList[m_CurrentPage].SetInteger(ANIM_NAME, 1);
        }
        for (int i = 0; i < m_AnimatorList.Count; i++)
        {
            if (i <= aTotalPage)
            {
                m_AnimatorList[i].gameObject.SetActive(true);
                m_AnimatorList[i].SetInteger(ANIM_NAME, 1);
            }
            else
            {
                m_AnimatorList[i].gameObject.SetActive(false);
            }
        }

        m_CurrentPage = aCurrentPage;
        m_AnimatorList[m_CurrentPage].SetInteger(ANIM_NAME, 0);
    }
}
