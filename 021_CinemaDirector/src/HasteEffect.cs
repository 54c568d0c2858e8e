/*
 * Speeds up a character. Init adds m_SpeedMultiplier to the target's move speed and attaches a
 * haste trail FX only when this is the only HasteEffect on the object. EffectDone removes the
 * speed again and returns the trail to its pool when at most one HasteEffect remains.
 */
using UnityEngine;

//---------------------------------------------------------------------------------------------
// HasteEffect
//---------------------------------------------------------------------------------------------
public class HasteEffect : StatusEffect
{
    float mSpeedMultiplier;
    CharacterController mTarget;

    PlayingFX mHasteTrail;

    //------------------------------------------------------
    public override void Init(StatusEffectData aData)
    {
        // Set before base.Init so the base sees HasteEffect as the status class, whatever the
        // caller supplied.
        aData.m_StatusClass = typeof(HasteEffect);
        base.Init(aData);
        HasteEffectData lHasteEffect = aData as HasteEffectData;

        mTarget = lHasteEffect.m_Target;
        mSpeedMultiplier = lHasteEffect.m_SpeedMultiplier;

        mTarget.ChangeMoveSpeed(mSpeedMultiplier);

        // GetComponents counts this component, so a count of one means no other haste is active;
        // only the first instance gets a trail.
        if (GetComponents<HasteEffect>().Length <=1)
        {
            mHasteTrail = FXManager.Instance.PlayFX(EFX.HASTE_TRAIL, mTarget.transform.position, Vector3.up, 0f, "Power");
            // The trail is deactivated while it is reparented and given zero local rotation, then
            // reactivated.
            mHasteTrail.gameObject.SetActive(false);
            mHasteTrail.transform.parent = mTarget.transform;
            mHasteTrail.transform.localEulerAngles = Vector3.zero;
            mHasteTrail.gameObject.SetActive(true);
        }
        
    }

    //------------------------------------------------------
    protected override void EffectDone()
    {
        // Only an instance that created a trail holds one, so only that instance returns it to the
        // pool.
        if (GetComponents<HasteEffect>().Length <= 1 && mHasteTrail != null)
        {
            mHasteTrail.AddToPool();
            mHasteTrail = null;
        }

        // No effect stacking so we can remove the related bonus
        mTarget.ChangeMoveSpeed(-mSpeedMultiplier);
        base.EffectDone();
    }
}

//---------------------------------------------------------------------------------------------
// HasteEffectData
//---------------------------------------------------------------------------------------------
public class HasteEffectData : StatusEffectData
{
    public float m_SpeedMultiplier;

    public CharacterController m_Target;
	//---------------------------------------------------------------------------------------------
	public HasteEffectData()
    {
    }
}
