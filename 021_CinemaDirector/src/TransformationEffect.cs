/*
 * Shows a character in a transformed form. Init plays a transformation FX under the controller's
 * visual parent and hides that parent's other children. If configured, it also plays a hit trigger
 * on an Animator inside the FX whenever HP drops. EffectDone shows the children again,
 * unsubscribes from HPChanged, and returns both the attached FX from the data and the
 * transformation FX to the pool. The controller's VisualReference must be an EnemyVisualReference,
 * since EnableAttachedEnemy reads its RendererList.
 */
using UnityEngine;
using BelmeZa;

public class TransformationEffect : StatusEffect
{
    /// <summary>
    /// Value of m_AnimatorChildId meaning the FX has no hit Animator.
    /// </summary>
    public const int NO_ANIMATOR_ID = -1;
    PlayingFX               m_TransformationFx;
    /// <summary>
    /// Taken from the data and pooled by this effect in EffectDone.
    /// </summary>
    PlayingFX[]             m_AttachedFxArray;

    Animator                m_Animator;
    string                  m_HitAnimatorTrigger;
    int                     m_LastHp;

    public TransformationEffect() { }

    public override void Init(StatusEffectData aStatusData)
    {
        aStatusData.m_StatusClass = typeof(TransformationEffectData);
        base.Init(aStatusData);

        TransformationEffectData data = aStatusData as TransformationEffectData;
        Transform parent = m_Controller.GetComponent<CharacterVisualReference>().m_VisualParent;

        m_AttachedFxArray = data.m_AttachedFxArray;

        // Lives for data.m_Duration; its scale comes from the data and its rotation is zeroed
        // relative to the visual parent.
        m_TransformationFx = MonoSingleton<FXManager>.Instance.PlayFX(data.m_StatusEffectFX, parent.position, Vector3.zero, data.m_Duration, data.m_PoolName, -1f, false, false);
        m_TransformationFx.transform.SetParent(parent);
        m_TransformationFx.transform.localScale = data.m_TransformationFxScale;
        m_TransformationFx.transform.localEulerAngles = Vector3.zero;
        
        m_Animator = null;
        // m_LastHp is recorded only when there is an Animator, because HPChanged ignores HP
        // without one.
        if (data.m_AnimatorChildId != NO_ANIMATOR_ID)
        {
            m_LastHp = m_Controller.HP;
            m_HitAnimatorTrigger = data.m_HitAnimatorTrigger;
            // GetSpecificChild picks a child of the FX by the configured id; that child must carry
            // an Animator.
            m_Animator = m_TransformationFx.GetComponent<FXReference>().GetSpecificChild(data.m_AnimatorChildId).GetComponent<Animator>();
        }
        // Subscribed even without an Animator; EffectDone always unsubscribes.
        m_Controller.HPChanged += HPChanged;

        EnableAttachedEnemy(false, m_TransformationFx.transform);

        
    }
    private void HPChanged()
    {
        if(m_Animator != null)
        {
            // Only drops fire the trigger: HP going from 100 to 80 fires and stores 80, while a
            // heal to 90 returns early and leaves 80 stored.
            if(m_Controller.HP >= m_LastHp)
            {
                return;
            }

            m_LastHp = m_Controller.HP;
            m_Animator.SetTrigger(m_HitAnimatorTrigger);
        }
    }

    public Vector3 Position
    {
        get 
        {
            return transform.position;
        }
    }

    /// <summary>
    /// Turns on every renderer in the RendererList, then sets each child of the visual parent
    /// active or inactive according to a_Enable, leaving a_Exception untouched; with a null
    /// exception every child is toggled.
    /// </summary>
    private void EnableAttachedEnemy(bool a_Enable, Transform a_Exception)
    {        
        Renderer[] rendererArray = (m_Controller.VisualReference as EnemyVisualReference).RendererList.ToArray();
        for (int i = 0; i < rendererArray.Length; i++)
        {
            rendererArray[i].enabled = true;
        }

        Transform parent = m_Controller.GetComponent<CharacterVisualReference>().m_VisualParent;
        for (int i = parent.childCount, j = 0; j < i; j++)
        {
            Transform child = parent.GetChild(j);
            if (child != a_Exception)
            {
                child.gameObject.SetActive(a_Enable);
            }
        }
    }

    protected override void EffectDone()
    {
        // Base runs first; the cleanup after it undoes Init in reverse: children, then the HP
        // subscription, then the FX.
        base.EffectDone();
        EnableAttachedEnemy(true, null);
        m_Controller.HPChanged -= HPChanged;
        if (m_AttachedFxArray != null)
        {
            for (int i = 0; i < m_AttachedFxArray.Length; i++)
            {
                m_AttachedFxArray[i].AddToPool();
            }

            m_AttachedFxArray = null;
        }

        if (m_TransformationFx != null)
        {
            m_TransformationFx.AddToPool();
            m_TransformationFx = null;
        }
    }
}
