/*
 * Leaves a trail of trigger colliders behind the caster and tracks which characters stand on it.
 * TrailEffect starts a coroutine that drops collider FX along the path. Each TrailCollider filters
 * contacts by layer mask, excludes its parent and reports entries and exits back through
 * ITrailCollision. TrailEffect merges those reports into m_CharacterOnTrailList and exposes
 * CharacterEnteredTrail, CharacterLeavedTrail and ColliderDropped for subclasses. EffectDone stops
 * the drops, then tears the trail down and notifies each character still on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

    /// <summary>
    /// Tracks the living characters inside one dropped collider, listing each once and subscribing
    /// to DeathReached so that a death counts as leaving.
    /// </summary>
    public class TrailCollider : MonoBehaviour
    {
        private ITrailCollision mTrail;
        private LayerMaskConstants mHitLayer;
        private CharacterController mParent;
        private List<CharacterController> mCurrentTargets = new List<CharacterController>();

        public void Init(ITrailCollision aTrail, LayerMaskConstants aHitLayer, CharacterController aParent)
        {
            mTrail = aTrail;
            mHitLayer = aHitLayer;
            mParent = aParent;
            // Init may run again on a reused collider; clearing drops targets left from its
            // previous use.
            mCurrentTargets.Clear();
        }

        private void OnTriggerEnter(Collider other)
        {
            // The bit test checks the other object's layer against the mask: for example, layer 9
            // passes only if bit 1 << 9 (512) is set.
            if (((1 << other.gameObject.layer) & (int)mHitLayer) != 0 && mParent != other.GetComponent<CharacterController>())
            {
                CharacterController CC = other.GetComponent<CharacterController>();
                if (CC != null && !CC.IsDead() && !mCurrentTargets.Contains(CC))
                {
                    CC.DeathReached += CharacterDied;
                    mCurrentTargets.Add(CC);
                    mTrail.OnCharacterEnterTrailCollider(CC);
                }
            }

        }

        /// <summary>
        /// Repeats the entry check on each physics step, so a character skipped on entry because
        /// IsDead was true is picked up once it qualifies while still inside.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            if (((1 << other.gameObject.layer) & (int)mHitLayer) != 0 && mParent != other.GetComponent<CharacterController>())
            {
                CharacterController CC = other.GetComponent<CharacterController>();
                if (CC != null && !CC.IsDead() && !mCurrentTargets.Contains(CC))
                {
                    CC.DeathReached += CharacterDied;
                    mCurrentTargets.Add(CC);
                    mTrail.OnCharacterEnterTrailCollider(CC);
                }
            }

        }

        /// <summary>
        /// Exits are not filtered by death, so any tracked character that leaves is released.
        /// </summary>
        private void OnTriggerExit(Collider other)
        {
            if (((1 << other.gameObject.layer) & (int)mHitLayer) != 0 && mParent != other.GetComponent<CharacterController>())
            {
                CharacterController CC = other.GetComponent<CharacterController>();
                if (CC != null)
                {
                    RemoveEffect(CC);
                }
            }

        }

        /// <summary>
        /// Releases every tracked character with the usual leave notification; walks backward
        /// because RemoveEffect shrinks the list.
        /// </summary>
        public void DestroyCollider()
        {
            for (int i = mCurrentTargets.Count - 1; i >= 0; i--)
            {
                RemoveEffect(mCurrentTargets[i]);
            }
        }

        private void RemoveEffect(CharacterController aController)
        {
            // The Contains guard keeps an exit and a death for the same character from notifying
            // or unsubscribing twice.
            if (mCurrentTargets.Contains(aController))
            {
                mTrail.OnCharacterLeavesTrailCollider(aController);
                mCurrentTargets.Remove(aController);
                aController.DeathReached -= CharacterDied;
            }
        }

        void CharacterDied(CharacterController aCharCtrl)
        {
            RemoveEffect(aCharCtrl);
        }

        public List<CharacterController> CurrentTargets { get { return mCurrentTargets; } private set { mCurrentTargets = value; } }
    }

    public class TrailEffect : StatusEffect, ITrailCollision
    {
        /// <summary>
        /// Every collider this effect dropped, kept so ClearColliderList can release them.
        /// </summary>
        protected List<TrailCollider> mColliderList = new List<TrailCollider>();
        protected LayerMaskConstants m_HitLayer;
        protected PlayingFX mTrailFX;
        protected RData m_ColliderRData;
        /// <summary>
        /// Characters on the trail as a whole, across all colliders; each is listed once no matter
        /// how many colliders hold it.
        /// </summary>
        private List<CharacterController> m_CharacterOnTrailList;
        /// <summary>
        /// m_DropFrequency is the wait in seconds between drop checks; m_MinDistBetweenDrops is how
        /// far the trail must move before a new collider is dropped.
        /// </summary>
        protected float m_DropFrequency = 0.5f, m_MinDistBetweenDrops = 0.1f;
        /// <summary>
        /// When true, the drop check runs every frame and m_DropFrequency is ignored.
        /// </summary>
        protected bool m_UseDistanceOnlyForColliderDrop;
        /// <summary>
        /// Passed to PlayFX with each collider; when zero, DestroyTrail releases the colliders
        /// itself.
        /// </summary>
        protected float m_DestroyColliderFrequency;

        public TrailEffect()
        {
        }

        public override void Init(StatusEffectData aData)
        {
            // Created before base.Init so the list exists before any collider can report a
            // character.
            m_CharacterOnTrailList = new List<CharacterController>();
            TrailEffectData trailEffectData = aData as TrailEffectData;

            base.Init(aData);

            m_HitLayer = trailEffectData.m_HitLayer;
            m_ColliderRData = trailEffectData.m_ColliderRData;
            m_DestroyColliderFrequency = trailEffectData.m_DestroyColliderFrequency;
            // Placed 0.1 above the caster's position and parented to the caster so the trail FX
            // follows it.
            Vector3 trailPos = new Vector3(m_Caster.transform.position.x, m_Caster.transform.position.y + 0.1f, m_Caster.transform.position.z);
            if (trailEffectData.m_TrailRData != null)
            {
                mTrailFX = MonoSingleton<FXManager>.Instance.PlayFX(trailEffectData.m_TrailRData, trailPos, Vector3.zero, 0f, "Power");
                mTrailFX.transform.parent = m_Caster.transform;
            }

            // Started by name so StopDroppingColliders can stop it with StopCoroutine(string).
            StartCoroutine("DropColliders");
        }

        private IEnumerator DropColliders()
        {
            Vector3 lastColliderPos = Vector3.zero;
            TrailCollider trailCollider = null;

            while (true)
            {
                // Follows the trail FX when there is one, otherwise this effect's own transform.
                Vector3 newColliderPos = mTrailFX ? mTrailFX.transform.position: transform.position;

                // A new collider drops when the previous one has gone inactive or the position has
                // moved more than m_MinDistBetweenDrops. Squared distances are compared, so 0.1
                // becomes 0.01. On the first pass trailCollider is null, so only the distance from
                // the origin counts.
                if (trailCollider != null && !trailCollider.gameObject.activeSelf || Vector3.SqrMagnitude(newColliderPos - lastColliderPos) > m_MinDistBetweenDrops * m_MinDistBetweenDrops)
                {
                    PlayingFX colliderFX = CreateColliderFX();
                    colliderFX.transform.position = newColliderPos;
                    colliderFX.transform.LookAt(newColliderPos);
                    lastColliderPos = m_Caster.transform.position;
                    trailCollider = colliderFX.GetComponent<TrailCollider>();
                    // The caster is passed as parent so the trail never registers its own caster.
                    trailCollider.Init(this, m_HitLayer, m_Caster);

                    mColliderList.Add(trailCollider);

                    ColliderDropped(trailCollider);
                }

                if (m_UseDistanceOnlyForColliderDrop)
                {
                    yield return null;
                }
                else
                {
                    yield return new WaitForSeconds(m_DropFrequency);
                }
            }
        }

        protected virtual PlayingFX CreateColliderFX()
        {
            PlayingFX colliderFX = MonoSingleton<FXManager>.Instance.PlayFX(m_ColliderRData, m_DestroyColliderFrequency, "Power");
            // Each drop subscribes once and OnColliderPooled unsubscribes, so a reused FX does not
            // carry an earlier handler.
            colliderFX.OnAddedToPool += OnColliderPooled;

            return colliderFX;
        }

        private void OnColliderPooled(PlayingFX aFX)
        {

            aFX.OnAddedToPool -= OnColliderPooled;
            TrailCollider trail = aFX.GetComponent<TrailCollider>();

            // Characters held by the pooled collider are dropped from the trail list without a
            // CharacterLeavedTrail call; the loop walks backward because of RemoveAt.
            for(int i = m_CharacterOnTrailList.Count - 1; i >= 0; i--)
            {
                if(trail.CurrentTargets.Contains(m_CharacterOnTrailList[i]))
                {
                    m_CharacterOnTrailList.RemoveAt(i);
                }
            }
        }

        protected virtual void ColliderDropped(TrailCollider aCollider)
        {

        }

        public void OnCharacterEnterTrailCollider(CharacterController aCharacter)
        {
            // Untargetable characters are ignored both on entry and on exit, so one that becomes
            // untargetable while on the trail stays listed until the trail is torn down or its
            // collider is pooled.
            if(!aCharacter.IsTargetable())
                return;

            if (!m_CharacterOnTrailList.Contains(aCharacter))
            {
                m_CharacterOnTrailList.Add(aCharacter);
                CharacterEnteredTrail(aCharacter);
            }
        }

        protected virtual void CharacterEnteredTrail(CharacterController aCharacter)
        {
        }

        public void OnCharacterLeavesTrailCollider(CharacterController aCharacter)
        {
            if (!aCharacter.IsTargetable())
                return;

            // A leave reported by any one collider removes the character, even if another collider
            // still holds it.
            if (m_CharacterOnTrailList.Contains(aCharacter))
            {
                m_CharacterOnTrailList.Remove(aCharacter);
                CharacterLeavedTrail(aCharacter);
            }
        }

        protected virtual void CharacterLeavedTrail(CharacterController aCharacter)
        {
        }

        public bool IsCharacterOnTrail(CharacterController aCharacter)
        {
            return m_CharacterOnTrailList.Contains(aCharacter);
        }

        protected override void EffectDone()
        {
            // Drops stop first so no collider appears while the trail is being taken apart.
            StopDroppingColliders();
            DestroyTrail();

            base.EffectDone();
        }

        protected virtual void DestroyTrail()
        {
            if (m_DestroyColliderFrequency == 0f)
            {
                ClearColliderList();
            }

            // The count is cached in i; null entries are skipped but still cleared below.
            for (int i = m_CharacterOnTrailList.Count, j = 0; j < i; j++)
            {
                if (m_CharacterOnTrailList[j] != null)
                {
                    CharacterLeavedTrail(m_CharacterOnTrailList[j]);
                }
            }
            m_CharacterOnTrailList.Clear();

            if (mTrailFX != null)
            {
                mTrailFX.AddToPool();
                mTrailFX = null;
            }
        }

        protected virtual void ClearColliderList()
        {
            if (mColliderList == null || mColliderList.Count == 0)
            {
                return;
            }
            for (int i = mColliderList.Count - 1; i >= 0; i--)
            {
                if (mColliderList[i] == null)
                {
                    continue;
                }
                // DestroyCollider sends the leave notifications before the collider's PlayingFX is
                // pooled.
                mColliderList[i].DestroyCollider();
                PlayingFX pFx = mColliderList[i].GetComponent<PlayingFX>();

                if (pFx != null)
                {
                    pFx.AddToPool();
                    pFx = null;
                }
            }

            mColliderList.Clear();
        }

        protected virtual void StopDroppingColliders()
        {
            // Stop only halts the trail FX; it is pooled later, in DestroyTrail.
            StopCoroutine("DropColliders");

            if (mTrailFX != null)
            {
                mTrailFX.Stop();
            }
        }
    }
