/*
 * Moves one thrown dynamite from its spawn point toward a target enemy, or toward a random point
 * near the spawn when no target is given, along an arc that peaks halfway through the flight. Init
 * must run first, since it stores the data and target and then starts the Shoot coroutine that
 * reads them every frame.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class CourtJesterDynamite : MonoBehaviour
{
    private CourtJesterData m_Data;
    private CharacterController m_Target;
    private Vector3 m_RandPos;

    public void Init( CourtJesterData aData, CharacterController aTarget )
    {
        m_Data = aData;
        m_Target = aTarget;

        if( m_Target == null )
        {
            m_RandPos = CombatEnemyUtil.GetRandomPositionAroundPosition( this.transform.position, 3, 2, 0.7f );
        }

        StartCoroutine( "Shoot" );
    }

    private IEnumerator Shoot()
    {
        float startTime = Time.time;
        Vector3 groundPosition = this.transform.position;

        while( Time.time < startTime + m_Data.m_DynamiteDuration )
        {
            yield return null;

            // Lerps from the current position without lift, not the start, so each frame closes a growing
            // fraction of the remaining gap and follows a moving target.
            groundPosition = Vector3.Lerp( groundPosition, GetEndPosition(), ( ( Time.time - startTime ) / m_Data.m_DynamiteDuration ) );
            Vector3 newStartPosition = groundPosition;
            // Adds sin(t·π)·m_BendingParam of height, which is zero at both ends and full at the
            // midpoint. With a 1 s flight and a bending value of 2, the dynamite is 2 units up at
            // 0.5 s.
            newStartPosition.y +=  Mathf.Sin( Mathf.Clamp01( ( Time.time - startTime ) / m_Data.m_DynamiteDuration ) *Mathf.PI ) * m_Data.m_BendingParam * Vector3.up.y;

            transform.position = newStartPosition;    
        }
    }

    private Vector3 GetEndPosition()
    {
        Vector3 endPosition;

        if( m_Target != null )
        {
            endPosition = m_Target.Position;
        }
        else
        {
            endPosition = m_RandPos;
        }

        return endPosition;
    }
}
