/*
 * Pulls a character toward a magnet transform. Init records the magnet and force and, only for the
 * first MagnetEffect on the object, applies an animation-stopping crowd control and unfreezes Y
 * rotation. Each Update sets the Rigidbody's velocity straight toward the magnet. EffectDone
 * zeroes the velocity and, when no other magnet remains, releases the crowd control and freezes Y
 * rotation again.
 */
using UnityEngine;

public class MagnetEffect : CrowdControlEffect {
    Transform m_MagnetPosition;
    float m_Force;

    //---
    public override void Init(StatusEffectData aData) {
        base.Init(aData);
        MagnetEffectData lStunData = aData as MagnetEffectData;

        m_MagnetPosition = lStunData.m_Magnet;
        m_Force = lStunData.m_Force;

        // GetComponents counts this component, so overlapping magnets added later do not stack the
        // crowd control.
        if (GetComponents<MagnetEffect>().Length <= 1) {
            m_Controller.GetCrowdControlled(new CrowdControlledInfo("AnimationStopped", typeof(StopAnimationBehaviour), ECrowdControlPriority.ANIMATION_STOPPED, lStunData.m_PowerColor, new object[] { aData.m_Duration, EFX.STUNNED_FX }));
            m_Controller.FreezeRotationY(false);
        }
    }

    protected override void Update() {
        base.Update();

        Vector3 dirToMag = m_MagnetPosition.position - transform.position;
        Vector3 velocity;
        // Speed is m_Force whatever the distance. Within 0.1 units the velocity is zeroed, so the
        // body stops there rather than being pushed past the magnet.
        if (dirToMag.magnitude > 0.1f)
        {
            velocity = dirToMag.normalized * m_Force;
        }
        else
        {
            velocity = Vector3.zero;
        }
        // The velocity is overwritten every frame, so any other velocity on the body is replaced
        // while the magnet holds.
        GetComponent<Rigidbody>().velocity = velocity;
    }


    //---
    protected override void EffectDone() {
        if (GetComponents<MagnetEffect>().Length <= 1) {
            m_Controller.ReleaseCrowdControl("AnimationStopped");
            m_Controller.FreezeRotationY(true);
        }

        GetComponent<Rigidbody>().velocity = Vector3.zero;

        // we call the base only after doing this functionality because the base will destroy the script so we cant do anything from here on
        base.EffectDone();
    }
}

//---------------------------------------------------------------------------------------------
// MagnetEffectData
//---------------------------------------------------------------------------------------------
public class MagnetEffectData : StatusEffectData {
    public Transform m_Magnet;
    public float m_Force;
}
