/*
 * Holds the caster's orbs on a spinning holder. Init stores the data and the caster's transform,
 * then SetupOrb spawns OrbCount orbs on a ring, one every 0.4 s. FixedUpdate keeps the holder on
 * the caster and turns it 3 degrees per physics step, which carries the parented orbs around.
 * UseOneOrb sends the oldest orb inward and drops it from the list, and IsDone turns true when a
 * used orb finishes.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UltraArmourAwesomeSauceOrbContainer : MonoBehaviour
{
    private List<UltraArmourAwesomeSauceOrb> mOrbList;
    private UltraArmourAwesomeSauceData mData;

    private Transform mKnightTransform;

    private bool mIsDone = false;

    private void FixedUpdate()
    {
        // Init must have run before the first physics step, because mKnightTransform is read here
        // without a check.
        transform.position = mKnightTransform.position;
        transform.Rotate(new Vector3(0.0f, 3.0f, 0.0f));
    }

    public void Init(UltraArmourAwesomeSauceData aData, Transform aKnightTransform)
    {
        mData = aData;
        mKnightTransform = aKnightTransform;
        mIsDone = false;
        StartCoroutine(SetupOrb());
    }

    public void UseOneOrb()
    {
        // The list must hold an orb. The first one is taken and removed, so orbs are used in spawn
        // order.
        mOrbList[0].UseOrb(mData.m_ActivateFX);
        StartCoroutine(IsOrbDone(mOrbList[0]));
        mOrbList.RemoveAt(0);
    }

    public void ManagePowerDone(bool aIsPowerCanceled)
    {
        StopCoroutine("SetupOrb");
        if (mOrbList != null)
        {
            for (int i = 0; i < mOrbList.Count; ++i)
            {
                mOrbList[i].ManagePowerDone(aIsPowerCanceled);
            }
        }
        if (aIsPowerCanceled)
        {
            StopAllCoroutines();
        }
    }

    private IEnumerator IsOrbDone(UltraArmourAwesomeSauceOrb orb)
    {
        // Reset on every use, so a new use makes IsDone false again until its orb finishes.
        mIsDone = false;
        while (orb.IsDone == false)
        {
            yield return null;
        }
        mIsDone = true;
    }

    public bool IsDone
    {
        get
        {
            return mIsDone;
        }
    }

    public int OrbCount
    {
        get
        {
            // Counts orbs spawned and not yet used, so it stays below OrbCount while SetupOrb is
            // still spawning. SetupOrb's first step runs inside Init, so the list exists once Init
            // returns.
            return mOrbList.Count;
        }
    }

    private IEnumerator SetupOrb()
    {
        // Orb lifetimes use the yellow color's duration scaling. Fading starts at that duration,
        // and m_WaitingTimeFadeParticules is added on top for the full lifetime.
        float duration = PowerUtil.GetDuration(mData.Duration, EPowerColor.YELLOW);
        float realDuration = duration + mData.m_WaitingTimeFadeParticules;
        mOrbList = new List<UltraArmourAwesomeSauceOrb>();
        int orbToSpawn = mData.OrbCount;

        for (int a = 0; a < orbToSpawn; ++a)
        {
			PlayingFX orbFX = MonoSingleton<FXManager>.Instance.PlayFX (mData.OrbGameObject, transform.position, Vector3.zero, realDuration, "Power", duration, false, false );
			orbFX.transform.SetParent (transform);
            UltraArmourAwesomeSauceOrb orb = orbFX.GetComponent<UltraArmourAwesomeSauceOrb>();
            // The angle uses integer division. With 3 orbs the step is 120, giving 120, 240 and
            // 360 degrees, and with 7 the step is 51, spanning 51 to 357. With OrbCount 0 the loop
            // body, and so the division, never runs.
            orb.Init(GetPositionOnCircle(mData.m_RotationCenter, mData.m_RotationRadius, (360 / orbToSpawn) + ((360 / orbToSpawn) * a)));
            mOrbList.Add(orb);
            yield return new WaitForSeconds(0.4f);
        }
    }

    Vector3 GetPositionOnCircle(Vector3 aCenter, float aRadius, float aAngle)
    {
        Vector3 Res = new Vector3();

        // Angle 0 lies along +x and 90 along +z, on a flat ring at the center's height.
        Res.x = aCenter.x + aRadius * Mathf.Cos(aAngle * Mathf.Deg2Rad);
        Res.y = aCenter.y;
        Res.z = aCenter.z + aRadius * Mathf.Sin(aAngle * Mathf.Deg2Rad);

        return Res;
    }
}
