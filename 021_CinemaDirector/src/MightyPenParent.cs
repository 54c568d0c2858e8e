/*
 * Moves two pens from above the caster out to opposite sides of a circle, then spins them around
 * the caster. Init places each pen on its holder overhead, and after a 1.5 second wait
 * GoToStartPosition slides the holders toward the caster's position plus or minus m_RotationRadius
 * on x. When that ends, m_CanRotate turns on, which both starts the spin in LateUpdate and,
 * through IsMovementDone, lets each pen start attacking. Update keeps this object on the caster's
 * position every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MightyPenParent : MonoBehaviour
{
    const float DELTA_NEEDED = 0.4f;
    // 0 ==> Left  else ==> Right
    public Transform m_Holder1;
    public Transform m_Holder2;
    MightyPenData   m_Data;
    Vector3         m_PosToGoRight;
    Vector3         m_PosToGoLeft;
    Vector3         m_LeftOffset;
    Vector3         m_RightOffset;
    MightyPenPen[]  m_Pens;
    bool            m_CanRotate;
    
    public void Init(MightyPenData aData)
    {
        m_Data = aData;
        m_CanRotate = false;
        m_RightOffset = new Vector3(-m_Data.m_RotationRadius, 0f, 0f);
        m_LeftOffset = new Vector3(m_Data.m_RotationRadius, 0f, 0f);
        m_PosToGoLeft = m_Data.m_Caster.transform.position + m_LeftOffset ;
        m_PosToGoRight = m_Data.m_Caster.transform.position + m_RightOffset ;
        m_Pens = new MightyPenPen[2];
        // Needs at least two pen children, since SetBasePosition indexes pens 0 and 1.
        m_Pens = GetComponentsInChildren<MightyPenPen>();
        for(int i = 0; i < m_Pens.Length; i++)
        {
            m_Pens[i].Init(aData);
        }

        SetBasePosition();

        // Start the coroutines
        StartCoroutine(GoToStartPosition());
    }

    public void ManageDone(bool aIsCanceled)
    {
        StopAllCoroutines();

        for(int i = 0; i < m_Pens.Length; i++)
        {
            // Pens may have been unparented while attacking, so they are collected back under this
            // object before being told to finish.
            m_Pens[i].transform.parent = transform;
            m_Pens[i].ManageDone(aIsCanceled);
        }
    }

    void SetBasePosition()
    {
        Vector3 pos = m_Data.m_Caster.VisualReference.OverheadTransform.position;
        // With spacing 2, pos.x starts 1 right of the overhead point; pen 0 stays there and pen 1
        // is moved 2 left, ending 1 left of it.
        pos.x += m_Data.m_SpaceBetweenPens * 0.5f;
        for (int i = 0; i < 2; i++)
        {
            pos.x -= i * m_Data.m_SpaceBetweenPens;

            if(i%2 == 0)
            {
                m_Holder1.transform.position = pos;
                m_Pens[i].transform.position = pos;
                m_Pens[i].transform.parent = m_Holder1;
            }
            else
            {
                m_Holder2.transform.position = pos;
                m_Pens[i].transform.position = pos;
                m_Pens[i].transform.parent = m_Holder2;
            }
            
           
        }
    }

    void Update()
    {   
        if(m_Data != null)
        {
            transform.position = m_Data.m_Caster.transform.position;
        }
    }

    void LateUpdate()
    {
        if(m_CanRotate)
        {
             // Turns at m_RotationAroundPlayerSpeed degrees per second; the default 5 gives one
             // full turn every 72 seconds.
             transform.Rotate(m_Data.m_Caster.transform.up, m_Data.m_RotationAroundPlayerSpeed * Time.deltaTime); 
        }
    }

    IEnumerator GoToStartPosition()
    {
        yield return new WaitForSeconds(1.5f);

        float delta = 0f;
        // Each pass yields once per holder, so it spans two frames while delta grows by one
        // frame's time; delta is also the Slerp factor, so the pull strengthens until delta
        // reaches 0.4.
        while( delta < DELTA_NEEDED)
        {
            m_PosToGoLeft = m_Data.m_Caster.transform.position + m_LeftOffset ;
            m_PosToGoRight = m_Data.m_Caster.transform.position + m_RightOffset ;
            float dt = Time.deltaTime;
            delta += dt;

            for (int i = 0; i < 2; i++)
            {
                if (i == 0)
                {
                    m_Holder1.transform.position = Vector3.Slerp(m_Holder1.transform.position, m_PosToGoLeft, delta);
                }
                else
                {
                    m_Holder2.transform.position = Vector3.Slerp(m_Holder2.transform.position, m_PosToGoRight, delta);
                }
                yield return null;
            }
        }

        m_CanRotate = true;
    }
                
    public bool IsMovementDone { get { return m_CanRotate; } }
}
