/*
 * Keeps a configured set of status effects and crowd-control behaviours and applies them to each
 * character whose colliders the CollisionSampler reports inside the zone. It removes them again
 * when the character leaves or is disabled. Collision start and end events feed a per-character
 * overlap count: the first start runs OnEnterCollider and subscribes to the character's immunity
 * and disable events, and the last end runs OnLeaveCollider. Every applied instance is recorded
 * per character in mStatusByGameCharacter or mCrowdControlByGameCharacter, so it can be ended or
 * released later. AddStatus and AddCrowdControledBehaviour can be called at any time and reach
 * characters already inside. OnEnable must run before events arrive, and OnDisable or OnDestroy
 * end whatever is still applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EffectZone : MonoBehaviour
{
    /// <summary>
    /// When true, ApplyStatus adds a status even to a character that is immune to it.
    /// </summary>
    public bool m_IsPositiveEffect = false;
    /// <summary>
    /// When true, a status already present from a different caster gets a second instance. When
    /// false, the character is queued in m_EnemyInZone and Update retries it every frame until the
    /// other caster's instance is gone or destroyed.
    /// </summary>
    public bool m_CanStack = true;
    /// <summary>
    /// When false, AddStatus overwrites each non-heal duration with -1, and OnLeaveCollider ends
    /// and forgets a leaving character's statuses and crowd control. When true, both are left in
    /// place after the character leaves.
    /// </summary>
    public bool m_AreEffectsPersistants = false;
    /// <summary>
    /// Decides whether ClearAllStatuses and ClearAllCrowdControl also drop the configured data
    /// lists, so that a re-enabled zone has nothing to apply until new data is added.
    /// </summary>
    public bool m_ClearEffectOnDisable = true;

    public CollisionSampler m_CollisionSampler;

    /// <summary>
    /// Status data configured for the zone; each entry is offered to every character inside.
    /// </summary>
    protected List<StatusEffectData> mStatusEffectList = new List<StatusEffectData>();
    /// <summary>
    /// Crowd-control templates; characters receive copies of them, and knights never receive them.
    /// </summary>
    protected List<CrowdControlledInfo> mCrowdControledList = new List<CrowdControlledInfo>();
    /// <summary>
    /// Status instances this zone created, per character, so they can be ended on leave, immunity
    /// change or clear. A list is created just before its first entry is added.
    /// </summary>
    protected Dictionary<CharacterController, List<StatusEffect>> mStatusByGameCharacter = new Dictionary<CharacterController, List<StatusEffect>>();
    /// <summary>
    /// Crowd-control templates applied per character; later only their IDs are read, to release
    /// them.
    /// </summary>
    protected Dictionary<CharacterController, List<CrowdControlledInfo>> mCrowdControlByGameCharacter = new Dictionary<CharacterController, List<CrowdControlledInfo>>();

    //Gestion des modif sur le stack
    protected List<CharacterController> m_EnemyInZone = new List<CharacterController>();

    //Toujours l'intégralité
    public System.Action<CharacterController> OnCharacterAdded;
    public System.Action<CharacterController> OnCharacterRemoved;
    /// <summary>
    /// Characters for which OnCharacterAdded has fired. OnEnterCollider adds each one once, and
    /// OnLeaveCollider or ClearAllStatuses removes it.
    /// </summary>
    protected List<CharacterController> m_EnemiesCurrentlyInZone = new List<CharacterController>();
    /// <summary>
    /// Collision starts not yet matched by an end, per character, so a character with several
    /// colliders is entered once and left only when its last collider leaves. Example: two starts
    /// give 2; the first end lowers it to 1, and the second removes the entry and runs
    /// OnLeaveCollider.
    /// </summary>
    Dictionary<CharacterController, int> m_DictCharacterAffected = new Dictionary<CharacterController, int>();

    /// <summary>
    /// Returns the live overlap-count dictionary itself, so callers see and can change the zone's
    /// own state.
    /// </summary>
    public Dictionary<CharacterController, int> ListCharacterAffected
    {
        get { return m_DictCharacterAffected; }
    }

    public Dictionary<CharacterController, List<StatusEffect>> StatusByGameCharacter
    {
        get { return mStatusByGameCharacter; }
    }

    public List<CharacterController> EnemiesInZone
    {
        get { return m_EnemiesCurrentlyInZone; }
    }

    /// <summary>
    /// OnDisable and OnDestroy remove these same two handlers, which keeps subscriptions balanced
    /// across enable cycles.
    /// </summary>
    public virtual void OnEnable()
    {
        this.m_CollisionSampler.OnCollisionStart += this.OnCollisionStart;
        this.m_CollisionSampler.OnCollisionEnd += this.OnCollisionEnd;
        this.transform.Translate(Vector3.zero);
    }

    private void OnCollisionStart(GameObject aCollider)
    {
        CharacterController lCharacter = aCollider.GetComponent<CharacterController>();
        
        // Colliders without a CharacterController are ignored.
        if (lCharacter != null) 
        {
            // Only the first collider of a character enters it; later ones just raise the count.
            if (!this.m_DictCharacterAffected.ContainsKey(lCharacter))
            {
                this.m_DictCharacterAffected.Add(lCharacter, 1);
                // An immunity change makes the zone re-check which statuses are allowed, and
                // disabling the character runs the same cleanup as a final leave.
                lCharacter.OnImmunityChanged += this.OnImmunityChanged;
                lCharacter.OnDisabled += OnCharacterDisabled;
                this.OnEnterCollider(lCharacter);
            }
            else
            {
                this.m_DictCharacterAffected[lCharacter]++;
            }
        }
    }

    /// <summary>
    /// In non-stacking zones this retries, every frame, both the queued characters and every
    /// character the sampler currently reports on its layer mask. CheckApplyStatus and
    /// ApplyCrowdControl add only what is missing, and OnCharacterAdded fires only for characters
    /// not yet listed.
    /// </summary>
    void Update()
    {
        if (!m_CanStack)
        {
            for (int i = 0; i < this.m_EnemyInZone.Count; i++)
            {
                this.OnEnterCollider(this.m_EnemyInZone[i]);
            }

            List<GameObject> lList = this.m_CollisionSampler.GetCollisions((int)this.m_CollisionSampler.m_LayerMask);
            for (int i = 0; i < lList.Count; i++)
            {
                CharacterController character = lList[i].GetComponent<CharacterController>();
                if (character != null)
                {
                    this.OnEnterCollider(character);
                }
            }
        }
    }

    /// <summary>
    /// Ignores which character changed and re-checks every tracked character against the zone's
    /// statuses.
    /// </summary>
    private void OnImmunityChanged(CharacterController aCharacter)
    {
        foreach (KeyValuePair<CharacterController, int> lPair in this.m_DictCharacterAffected)
        {
            CharacterController character = lPair.Key;

            if (this.mStatusByGameCharacter.ContainsKey(character))
            {
                List<StatusEffect> lStatuses = this.mStatusByGameCharacter[character];
                for (int j = 0; j < lStatuses.Count; j++)
                {
                    StatusEffect lStatus = lStatuses[j];

                    // A status is dropped if the character is immune to all statuses, if it is
                    // crowd control and the character is immune to that, or if it is flagged
                    // m_IsForbiddenGPI while a combo power is active. This is the same test
                    // ApplyStatus uses.
                    if (character.IsImmuneToStatusEffect || (lStatus.GetType().IsSubclassOf(typeof(CrowdControlEffect)) && character.IsImmuneToCrowdControl) || (lStatus.m_IsForbiddenGPI && ComboPowerManager.Instance.IsComboPowerActive))
                    {
                        this.mStatusByGameCharacter[character][j].EndEffect();
                        this.mStatusByGameCharacter[character].RemoveAt(j);
                        // Stepping back keeps the index on the element that moved into the removed
                        // slot.
                        j--;
                        character.AddIcon(EFX.IMMUNE_ICON, -1f, "CombatGeneric");

                        // Once the last status is gone the key is removed; the loop then ends
                        // because the emptied list has no further elements.
                        if (this.mStatusByGameCharacter[character].Count == 0)
                        {
                            this.mStatusByGameCharacter.Remove(character);
                        }
                    } 
                    else
                    {
                        // For an allowed status, this re-applies any configured status whose exact
                        // type is missing from the list, such as one refused earlier for immunity.
                        // A successful apply adds to this same list, so later passes skip that
                        // status.
                        for (int i = 0; i < this.mStatusEffectList.Count; i++)
                        {
                            StatusEffectData lData = this.mStatusEffectList[i];
                            if (!lStatuses.Exists(s => s.GetType() == lData.m_StatusClass))
                            {
                                this.CheckApplyStatus(character, lData);
                            }
                        }
                    }
                }
            }
            else
            {
                // A character with no recorded status gets every configured status offered again.
                for (int i = 0; i < this.mStatusEffectList.Count; i++)
                {
                    this.CheckApplyStatus(character, this.mStatusEffectList[i]);
                }
            }
        }
    }

    /// <summary>
    /// Fires OnCharacterAdded only the first time the character appears, then offers every
    /// configured status, and applies crowd control unless the character is a knight.
    /// </summary>
    protected virtual void OnEnterCollider(CharacterController aCharacter)
    {
        if(!m_EnemiesCurrentlyInZone.Contains(aCharacter))
        {
            if(OnCharacterAdded != null)
            {
                OnCharacterAdded(aCharacter);
            }

            m_EnemiesCurrentlyInZone.Add(aCharacter);
        }

        for (int i = 0; i < this.mStatusEffectList.Count; i++)
        {
            this.CheckApplyStatus(aCharacter, this.mStatusEffectList[i]);
        }

        if(!aCharacter.IsKnight())
        {
            for (int i = 0; i < this.mCrowdControledList.Count; i++)
            {
                this.ApplyCrowdControl(aCharacter, this.mCrowdControledList[i]);
            }
        }

    }


    /// <summary>
    /// Looks up the first component of the status type on the character. If it is absent or
    /// destroyed, the status is applied. If it comes from the same caster, nothing happens. If it
    /// comes from another caster, a stacking zone stacks it and a non-stacking zone queues the
    /// character for Update's retry.
    /// </summary>
    void CheckApplyStatus(CharacterController aCharacter, StatusEffectData aStatus)
    {
        StatusEffect lStatusEffect = aCharacter.gameObject.GetComponent(aStatus.m_StatusClass) as StatusEffect;
        if (lStatusEffect != null && !lStatusEffect.IsDestroyed)
        {
            if (lStatusEffect.Caster != aStatus.m_Caster)
            {
                if (this.m_CanStack)
                {
                    this.ApplyStatus(aCharacter, aStatus);
                }
                else
                {
                    if (!this.m_EnemyInZone.Contains(aCharacter))
                    {
                        this.m_EnemyInZone.Add(aCharacter);
                    }
                }
            }
        }
        else
        {
            this.ApplyStatus(aCharacter, aStatus);
        }
    }

    /// <summary>
    /// Dead characters are skipped. Immunity is tested on the status type, so subclasses of
    /// CrowdControlEffect count as crowd control, and positive zones apply regardless of immunity.
    /// Each successful call adds a new component, records it and clears the immune icon; a refusal
    /// shows that icon instead.
    /// </summary>
    protected virtual void ApplyStatus(CharacterController aCharacter, StatusEffectData aStatus)
    {
        if(aCharacter.IsDead())
        {
            return;
        }

        bool lImmune = aCharacter.IsImmuneToStatusEffect || (aStatus.m_StatusClass.IsSubclassOf(typeof(CrowdControlEffect)) && aCharacter.IsImmuneToCrowdControl) || (aStatus.m_IsForbiddenGPI && ComboPowerManager.Instance.IsComboPowerActive);
        if (!lImmune || this.m_IsPositiveEffect)
        {
            StatusEffect lNewStatus = aCharacter.gameObject.AddComponent(aStatus.m_StatusClass) as StatusEffect;
            lNewStatus.Init(aStatus);

            if (!this.mStatusByGameCharacter.ContainsKey(aCharacter))
                this.mStatusByGameCharacter[aCharacter] = new List<StatusEffect>();
            this.mStatusByGameCharacter[aCharacter].Add(lNewStatus);
            aCharacter.RemoveIcon(EFX.IMMUNE_ICON, "CombatGeneric");
        }
        else
        {
            aCharacter.AddIcon(EFX.IMMUNE_ICON, -1f, "CombatGeneric");
        }
    }

    /// <summary>
    /// Registers a status and immediately offers it to every tracked character. Unless the zone is
    /// persistent, any status other than HealEffect has m_Duration set to -1 on the passed object
    /// itself, so the caller's data changes too.
    /// </summary>
    public void AddStatus(StatusEffectData aStatusData)
    {
        if(aStatusData.m_StatusClass != typeof(HealEffect))
        {
            if(!m_AreEffectsPersistants)
            {
                aStatusData.m_Duration = -1;
            }
        }

        mStatusEffectList.Add(aStatusData);

        foreach (KeyValuePair<CharacterController, int> lPair in this.m_DictCharacterAffected)
        {
            CharacterController character = lPair.Key;
            this.CheckApplyStatus(character, aStatusData);
        }
    }

    /// <summary>
    /// Registers a crowd-control template and applies it at once to every tracked character that is
    /// not a knight.
    /// </summary>
    public void AddCrowdControledBehaviour(CrowdControlledInfo aCrowdControledBehaviour)
    {
        mCrowdControledList.Add(aCrowdControledBehaviour);

        foreach (KeyValuePair<CharacterController, int> lPair in this.m_DictCharacterAffected)
        {
            CharacterController character = lPair.Key;
            if (character.IsKnight())
            {
                continue;
            }
            this.ApplyCrowdControl(character, aCrowdControledBehaviour);
        }
    }

    /// <summary>
    /// Characters immune to crowd control, or already holding this ID, are skipped. The character
    /// receives a new CrowdControlledInfo built from the template's fields while the template
    /// itself is recorded; release uses only the ID, which both share.
    /// </summary>
    protected virtual void ApplyCrowdControl(CharacterController aCharacter, CrowdControlledInfo aCrowdControl)
    {
        if (aCharacter.IsImmuneToCrowdControl)
        {
            return;
        }

        if (!aCharacter.HasCrowdControl(aCrowdControl.ID))
        {
            CrowdControlledInfo lCopy = new CrowdControlledInfo(aCrowdControl.ID, aCrowdControl.BehaviourType, aCrowdControl.Priority, aCrowdControl.PowerColor, aCrowdControl.Params);

            aCharacter.GetCrowdControlled(lCopy);

            if (!this.mCrowdControlByGameCharacter.ContainsKey(aCharacter))
                this.mCrowdControlByGameCharacter[aCharacter] = new List<CrowdControlledInfo>();
            this.mCrowdControlByGameCharacter[aCharacter].Add(aCrowdControl);
        }
    }

    private void OnCollisionEnd(GameObject aCollider)
    {
        CharacterController lCharacter = aCollider.GetComponent<CharacterController>();

        if (lCharacter != null) 
        {
            // OnCharacterRemoved fires on every collision end of a character, including the end of
            // just one of several colliders, before the overlap count is checked.
            if (this.OnCharacterRemoved != null)
            {
                this.OnCharacterRemoved(lCharacter);
            }

            if (this.m_DictCharacterAffected.ContainsKey(lCharacter))
            {
                // A count of 1 or less means this was the character's last collider inside, so it
                // is unsubscribed and cleaned up.
                if (this.m_DictCharacterAffected[lCharacter] <= 1)
                {
                    lCharacter.RemoveIcon(EFX.IMMUNE_ICON, "CombatGeneric");
                    lCharacter.OnImmunityChanged -= this.OnImmunityChanged;
                    this.OnLeaveCollider(lCharacter);
                    lCharacter.OnDisabled -= OnCharacterDisabled;
                    this.m_DictCharacterAffected.Remove(lCharacter);
                }
                else
                {
                    this.m_DictCharacterAffected[lCharacter]--;
                }
            }
        }

        // The non-stacking retry queue is emptied on every collision end, whichever collider left;
        // Update's sampler pass queues the remaining characters again.
        m_EnemyInZone.Clear();
    }

    /// <summary>
    /// Ends the recorded statuses unless the character is dead or the zone is persistent, and
    /// releases its crowd-control IDs unless persistent. In a persistent zone the records stay, so
    /// the effects keep running after the character leaves until a ClearAll call.
    /// </summary>
    protected virtual void OnLeaveCollider(CharacterController aCharacter)
    {
        if (this.mStatusByGameCharacter.ContainsKey(aCharacter))
        {
            if(!aCharacter.IsDead() && !m_AreEffectsPersistants)
            {
                List<StatusEffect> lStatuses = this.mStatusByGameCharacter[aCharacter];
                for (int j = 0; j < lStatuses.Count; j++)
                {
                    lStatuses[j].EndEffect();
                }
            }
            // Records of dead characters are dropped too, without ending their statuses.
            if(!m_AreEffectsPersistants)
            {
                this.mStatusByGameCharacter[aCharacter].Clear();
                this.mStatusByGameCharacter[aCharacter] = null;
                this.mStatusByGameCharacter.Remove(aCharacter);
            }
        }

        if (this.mCrowdControlByGameCharacter.ContainsKey(aCharacter))
        {
            if(!m_AreEffectsPersistants)
            {
                List<CrowdControlledInfo> lBehaviours = this.mCrowdControlByGameCharacter[aCharacter];
                for (int j = 0; j < lBehaviours.Count; j++)
                {
                    aCharacter.ReleaseCrowdControl(lBehaviours[j].ID);
                }

                this.mCrowdControlByGameCharacter[aCharacter].Clear();
                this.mCrowdControlByGameCharacter[aCharacter] = null;
                this.mCrowdControlByGameCharacter.Remove(aCharacter);
            }
        }

        m_EnemyInZone.Remove(aCharacter);
        m_EnemiesCurrentlyInZone.Remove(aCharacter);
    }

    public virtual void OnDisable()
    {
        this.m_CollisionSampler.OnCollisionStart -= this.OnCollisionStart;
        this.m_CollisionSampler.OnCollisionEnd -= this.OnCollisionEnd;

        // The sampler handlers are removed first, so cleanup is not interleaved with new collision
        // events.
        this.ClearAllCrowdControl();
        this.ClearAllStatuses();

        this.m_EnemiesCurrentlyInZone.Clear();
        this.m_EnemyInZone.Clear();
        this.m_DictCharacterAffected.Clear();
    }

    /// <summary>
    /// Releases every recorded crowd-control ID and forgets the records; the templates are kept
    /// unless m_ClearEffectOnDisable is set.
    /// </summary>
    public void ClearAllCrowdControl()
    {
        foreach (KeyValuePair<CharacterController, List<CrowdControlledInfo>> lPair in this.mCrowdControlByGameCharacter)
        {
            List<CrowdControlledInfo> lBehaviours = this.mCrowdControlByGameCharacter[lPair.Key];
            for (int i = 0; i < lBehaviours.Count; i++)
            {
                lPair.Key.ReleaseCrowdControl(lBehaviours[i].ID);
            }

            this.mCrowdControlByGameCharacter[lPair.Key].Clear();
        }

        this.mCrowdControlByGameCharacter.Clear();

        if (this.m_ClearEffectOnDisable)
        { 
            this.mCrowdControledList.Clear();
        }
    }

    /// <summary>
    /// Ends the recorded statuses of living characters, unsubscribes those characters from immunity
    /// changes and forgets the records. Characters still in the zone lose the immune icon, and the
    /// in-zone list is emptied, so OnCharacterAdded fires again if one re-enters.
    /// </summary>
    public void ClearAllStatuses()
    {
        foreach (KeyValuePair<CharacterController, List<StatusEffect>> lPair in this.mStatusByGameCharacter)
        {
            if(!lPair.Key.IsDead())
            {
                List<StatusEffect> lStatuses = this.mStatusByGameCharacter[lPair.Key];
                for (int i = 0; i < lStatuses.Count; i++)
                {
                    lStatuses[i].EndEffect();
                }
            }
            lPair.Key.OnImmunityChanged -= this.OnImmunityChanged;

            this.mStatusByGameCharacter[lPair.Key].Clear();
        }

        this.mStatusByGameCharacter.Clear();

        if (this.m_ClearEffectOnDisable)
        {
            this.mStatusEffectList.Clear();
        }

        for (int i = 0; i < this.m_EnemiesCurrentlyInZone.Count; i++)
        {
            m_EnemiesCurrentlyInZone[i].RemoveIcon(EFX.IMMUNE_ICON, "CombatGeneric");
        }
        m_EnemiesCurrentlyInZone.Clear();
    }


    /// <summary>
    /// Treats a tracked character being disabled as if its last collider had left, whatever its
    /// overlap count, but without firing OnCharacterRemoved.
    /// </summary>
    private void OnCharacterDisabled(GameObject aGO)
    {
        CharacterController lCharacter = aGO.GetComponent<CharacterController>();

        if (this.m_DictCharacterAffected.ContainsKey(lCharacter))
        {
            lCharacter.RemoveIcon(EFX.IMMUNE_ICON, "CombatGeneric");
            lCharacter.OnImmunityChanged -= this.OnImmunityChanged;
            this.OnLeaveCollider(lCharacter);
            lCharacter.OnDisabled -= OnCharacterDisabled;
            this.m_DictCharacterAffected.Remove(lCharacter);
        }
    }

    /// <summary>
    /// Unity calls OnDisable before OnDestroy on an enabled component, so this mostly repeats that
    /// cleanup. Here statuses end before crowd control is released, and the configured status list
    /// is always emptied regardless of m_ClearEffectOnDisable.
    /// </summary>
    void OnDestroy()
    {
        this.m_CollisionSampler.OnCollisionStart -= this.OnCollisionStart;
        this.m_CollisionSampler.OnCollisionEnd -= this.OnCollisionEnd;

        this.ClearAllStatuses();
        this.ClearAllCrowdControl();

        this.mStatusEffectList.Clear();
    }
}
