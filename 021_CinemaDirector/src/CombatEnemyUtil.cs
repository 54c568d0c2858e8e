/*
 * Static queries that choose combat targets and positions. Enemy, knight and ally lists come from
 * CombatManager.Instance; they are copied, filtered by IsTargetable or IsDead, then ranked by
 * squared distance, HP, angle or boss flags. A second group finds characters with
 * Physics.OverlapSphere on a layer mask, so it sees colliders instead of the manager's lists,
 * though it still filters for targetability. Position helpers build random points on circles and
 * discs, cast rays against the ground or arena-limit layers, and fall back to fixed offsets when a
 * cast misses. The only state kept between calls is two static offset vectors, and the methods
 * that return lists build new ones, except FilterExceptions, which edits and returns its argument.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
using System.Linq;
using System;
using System.Collections;

public class CombatEnemyUtil
{
    #region Enemy / Target

    /// <summary>
    /// Returns the nearest targetable enemy that is not in aEnemiesAlreadyTouched, or null when
    /// none is left. LINQ Except removes the touched ones and also collapses duplicates. The
    /// comparison is &lt;=, so when two enemies are equally close the later one in list order wins,
    /// which matches the tie result of GetClosestEnemy's backward scan. Distances are squared: this
    /// ranks the same as true distance and avoids a square root.
    /// </summary>
    public static CharacterController GetClosestEnemyInChainStrike(Vector3 aFrom, List<CharacterController> aEnemiesAlreadyTouched)
    {
        List<CharacterController> characters = GetTargetableEnemyList().Except(aEnemiesAlreadyTouched).ToList();
        if (characters.Count == 0)
        {
            return null;
        }

        float minDistance = float.MaxValue;
        // This seed is always replaced on the first pass, because any finite squared distance is
        // <= float.MaxValue.
        CharacterController closestEnemy = characters[0];
        float distance;

        for (int i = 0; i < characters.Count; ++i)
        {
            distance = Vector3.SqrMagnitude(aFrom - characters[i].transform.position);
            if (distance <= minDistance)
            {
                minDistance = distance;
                closestEnemy = characters[i];
            }
        }

        return closestEnemy;
    }

    /// <summary>
    /// Linear scan for the smallest squared distance from aFrom. With aWantTargetableEnemies false
    /// it searches every non-dead enemy, including untargetable ones. It returns null when the list
    /// is empty or every candidate is excluded. The loop runs backward and uses a strict &lt;, so
    /// among equal distances the highest index is kept.
    /// </summary>
    public static CharacterController GetClosestEnemy(Vector3 aFrom, ICollection<CharacterController> aExcludedEnemies = null, bool aWantTargetableEnemies = true)
    {
        List<CharacterController> characters = null;
        if (aWantTargetableEnemies)
        {
            characters = GetTargetableEnemyList();
        }
        else
        {
            characters = GetAliveEnemyList();
        }
        float minDistance = float.MaxValue;
        CharacterController closestEnemy = null;
        float distance;
        for (int i = characters.Count - 1; i >= 0; --i)
        {
            if (aExcludedEnemies != null && aExcludedEnemies.Contains(characters[i]))
            {
                continue;
            }

            distance = Vector3.SqrMagnitude(characters[i].transform.position - aFrom);
            if (distance < minDistance)
            {
                closestEnemy = characters[i];
                minDistance = distance;
            }
        }

        return closestEnemy;
    }
    /// <summary>
    /// Get aMaxAmount of targetable enemies, ordered from closest.
    /// </summary>
    /// <param name="aFrom"></param>
    /// <param name="aMaxAmount"></param>
    /// <param name="aExcludedEnemies"></param>
    /// <returns></returns>
    public static List<CharacterController> GetClosestTargetableEnemies(Vector3 aFrom, int aMaxAmount, ICollection<CharacterController> aExcludedEnemies = null)
    {
        // Repeated selection: each round scans the remaining candidates for the closest one, moves
        // it to result and removes it from characters, so result comes out closest first. For 5
        // enemies and aMaxAmount 3 that is three scans of 5, 4 and 3 entries. If aMaxAmount is
        // zero or negative, the loop never runs and an empty list is returned.
        List<CharacterController> result = new List<CharacterController>();
        List<CharacterController> characters = GetTargetableEnemyList();
        CharacterController closestEnemy = null;
        for (int i = 0; i < aMaxAmount; ++i)
        {
            //If there is no character remaining, exit
            if (characters.Count == 0)
            {
                break;
            }

            float minDistance = float.MaxValue;
            closestEnemy = null;
            for (int j = 0; j < characters.Count; ++j)
            {
                // Excluded enemies are skipped but never removed from the list. If only excluded
                // enemies remain, no pick is made and the search stops.
                if (aExcludedEnemies != null && aExcludedEnemies.Contains(characters[j]))
                {
                    continue;
                }

                float distance = Vector3.SqrMagnitude(characters[j].transform.position - aFrom);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestEnemy = characters[j];
                }
            }

            if (closestEnemy == null)
            {
                break;
            }

            result.Add(closestEnemy);
            // Removing the pick from the working copy stops the next round from choosing it again;
            // the manager's list is untouched because GetTargetableEnemyList returns a copy.
            characters.Remove(closestEnemy);
        }

        return result;
    }

    /// <summary>
    /// Mirror of GetClosestEnemy that keeps the largest squared distance. Because the seed is
    /// float.MinValue, any non-excluded candidate qualifies, even one standing exactly on aFrom, so
    /// null is returned only when there are no candidates.
    /// </summary>
    public static CharacterController GetFarthestEnemy(Vector3 aFrom, ICollection<CharacterController> aExcludedEnemies = null, bool aWantTargetableEnemies = true)
    {
        List<CharacterController> characters = null;
        if (aWantTargetableEnemies)
        {
            characters = GetTargetableEnemyList();
        }
        else
        {
            characters = GetAliveEnemyList();
        }
        float maxDistance = float.MinValue;
        CharacterController farthestCharacterController = null;
        float distance;
        for (int i = characters.Count - 1; i >= 0; --i)
        {
            if (aExcludedEnemies != null && aExcludedEnemies.Contains(characters[i]))
            {
                continue;
            }

            distance = Vector3.SqrMagnitude(characters[i].transform.position - aFrom);
            if (distance > maxDistance)
            {
                farthestCharacterController = characters[i];
                maxDistance = distance;
            }
        }

        return farthestCharacterController;
    }

    /// <summary>
    /// Starts from the targetable list, not just the alive one, so untargetable enemies are already
    /// gone. List.Remove drops only the first match of each excepted entry, and entries that are
    /// not present are ignored. A null argument returns the targetable list unchanged.
    /// </summary>
    public static List<CharacterController> GetEnemyAliveListExcept(List<CharacterController> aExceptedEnemies = null)
    {
        List<CharacterController> enemies = GetTargetableEnemyList();
        if (aExceptedEnemies != null)
        {
            for (int i = 0; i < aExceptedEnemies.Count; ++i)
            {
                enemies.Remove(aExceptedEnemies[i]);
            }
        }

        return enemies;
    }

    public static List<CharacterController> GetTargetableEnemyList()
    {
        // Copying the manager's list means the RemoveAt calls below, and any edit by the caller,
        // never change CombatManager's own list.
        List<CharacterController> characters = new List<CharacterController>(CombatManager.Instance.GetEnemyList());
        for (int i = 0; i < characters.Count; i++)
        {
            if (!characters[i].IsTargetable())
            {
                characters.RemoveAt(i);
                // Stepping i back after RemoveAt rechecks the same index, which now holds the
                // element that came after the removed one; without it, two untargetable neighbours
                // would let the second one through.
                i--;
            }
        }

        return characters;
    }

    /// <summary>
    /// Keeps targetable enemies that have none of the crowd-control immunity, status-effect
    /// immunity or invincibility flags. A single flag is enough to drop an enemy.
    /// </summary>
    public static List<CharacterController> GetNonImmuneEnemyList()
    {
        List<CharacterController> lEnemies = GetEnemyAliveListExcept(null);
        // Walking backward lets RemoveAt shrink the list without shifting the elements still to be
        // checked.
        for (int i = lEnemies.Count - 1; i >= 0; --i)
        {
            if (lEnemies[i].IsImmuneToCrowdControl
                || lEnemies[i].IsImmuneToStatusEffect
                || lEnemies[i].IsInvincible)
            {
                lEnemies.RemoveAt(i);
            }
        }
        return lEnemies;
    }

    /// <summary>
    /// Same copy-and-filter pattern as GetTargetableEnemyList, but the only test is IsDead, so
    /// alive enemies that cannot be targeted stay in.
    /// </summary>
    public static List<CharacterController> GetAliveEnemyList()
    {
        List<CharacterController> characters = new List<CharacterController>(CombatManager.Instance.GetEnemyList());

        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i].IsDead())
            {
                characters.RemoveAt(i);
                i--;
            }
        }

        return characters;
    }

    /// <summary>
    /// Raw count from the manager's list, so dead and untargetable enemies are counted too.
    /// </summary>
    public static int GetEnemyCount()
    {
        return CombatManager.Instance.GetEnemyList().Count;
    }
    
    public static CharacterController GetRandomEnemy(List<CharacterController> aExceptedEnemies = null)
    {
        List<CharacterController> enemyList = GetTargetableEnemyList();

        return PickInListRandomCharacter(enemyList, aExceptedEnemies);
    }

    /// <summary>
    /// Same call as GetRandomEnemy; both pick from the targetable enemy list minus the exceptions.
    /// </summary>
    public static CharacterController GetRandomEnemyExcept(List<CharacterController> aExceptedEnemies)
    {
        return GetRandomEnemy(aExceptedEnemies);
    }

    public static CharacterController GetRandomEnemyInRange(Vector3 aOriginPosition, float aRange, List<CharacterController> aExceptedEnemies = null)
    {
        // The enemy layer mask is the same one used by the other range helpers below.
        return GetRandomCharacterInRange(aOriginPosition, aRange, (int)LayerMaskConstants.ENEMY, aExceptedEnemies);
    }

    /// <summary>
    /// Candidates come from a physics overlap on aLayerMask rather than the manager's list, so only
    /// characters whose colliders lie within aRange of aOriginPosition can be chosen.
    /// </summary>
    public static CharacterController GetRandomCharacterInRange(Vector3 aOriginPosition, float aRange, int aLayerMask = (int)LayerMaskConstants.ENEMY, List<CharacterController> aExceptedEnemies = null)
    {
        return PickInListRandomCharacter(GetCharactersInRange(aOriginPosition, aRange, aLayerMask), aExceptedEnemies);
    }

    /// <summary>
    /// Works on a copy, so aEnemyList is never changed. After the exceptions are removed, one entry
    /// is drawn uniformly: the int overload of Random.Range excludes its upper bound, so with 4
    /// entries the index is 0 to 3. If that entry is not targetable, the result is null and no
    /// second draw is made.
    /// </summary>
    public static CharacterController PickInListRandomCharacter(List<CharacterController> aEnemyList, List<CharacterController> aExceptedEnnemies = null)
    {
        List<CharacterController> lenemies = new List<CharacterController>();
        lenemies.AddRange(aEnemyList);
        if (aExceptedEnnemies != null)
        {
            for (int i = 0; i < aExceptedEnnemies.Count; ++i)
            {
                lenemies.Remove(aExceptedEnnemies[i]);
            }
        }

        if (lenemies.Count == 0)
        {
            return null;
        }

        CharacterController randomTargetable = lenemies[UnityEngine.Random.Range(0, lenemies.Count)];

        if (randomTargetable.IsTargetable())
        {
            return randomTargetable;
        }

        return null;
    }

    public static List<CharacterController> GetEnemiesInRangeExcept(Vector3 aOriginPosition, float aRange, List<CharacterController> aExceptedEnnemies = null)
    {
        return GetCharactersInRange(aOriginPosition, aRange, (int)LayerMaskConstants.ENEMY, aExceptedEnnemies);
    }

    public static List<CharacterController> GetEnemiesInRange(Vector3 aOriginPosition, float aRange, List<CharacterController> aExceptedCharacter = null, int aLayerMask = (int)LayerMaskConstants.ENEMY)
    {
        return GetCharactersInRange(aOriginPosition, aRange, aLayerMask, aExceptedCharacter);
    }

    /// <summary>
    /// Collects every collider within aRange of aOriginPosition on aLayerMask that carries a
    /// DestructableGPI component on the same GameObject. The default mask is the enemy layer, so
    /// destructibles must sit on that layer to be found unless a mask is passed.
    /// </summary>
    public static List<DestructableGPI> GetDestructiblesInRange(Vector3 aOriginPosition, float aRange, List<DestructableGPI> aExceptedGPI = null, int aLayerMask = (int)LayerMaskConstants.ENEMY)
    {
        Collider[] col = Physics.OverlapSphere(aOriginPosition, aRange, aLayerMask);
        List<DestructableGPI> destructibles = new List<DestructableGPI>();
        for (int i = 0; i < col.Length; ++i)
        {
            DestructableGPI destructible = col[i].GetComponent<DestructableGPI>();
            if (destructible)
            {
                destructibles.Add(destructible);
            }
        }

        if (aExceptedGPI != null)
        {
            for (int i = 0; i < aExceptedGPI.Count; ++i)
            {
                destructibles.Remove(aExceptedGPI[i]);
            }
        }

        return destructibles;
    }

    /// <summary>
    /// Physics-based counterpart of the list helpers: OverlapSphere supplies the colliders, and
    /// only those with a targetable CharacterController on the same GameObject are kept. Exceptions
    /// are removed last with List.Remove. Every range, closest and farthest helper below that takes
    /// a layer mask is built on this method.
    /// </summary>
    public static List<CharacterController> GetCharactersInRange(Vector3 aOriginPosition, float aRange, int aLayerMask = (int)LayerMaskConstants.ENEMY, List<CharacterController> aExceptedCharacter = null)
    {
        Collider[] col = Physics.OverlapSphere(aOriginPosition, aRange, aLayerMask);
        List<CharacterController> characters = new List<CharacterController>();

        for (int i = 0; i < col.Length; ++i)
        {
            CharacterController character = col[i].GetComponent<CharacterController>();
            if (character && character.IsTargetable())
            {
                characters.Add(character);
            }
        }

        if (aExceptedCharacter != null)
        {
            for (int i = 0; i < aExceptedCharacter.Count; ++i)
            {
                characters.Remove(aExceptedCharacter[i]);
            }
        }

        return characters;
    }

    /// <summary>
    /// Besides returning the direction, this overwrites aFrom's forward so the character turns to
    /// face the nearest targetable enemy. With no targetable enemy it returns the current forward
    /// and leaves the rotation as it is. The direction is a full 3D vector, so a height difference
    /// tilts the facing.
    /// </summary>
    public static Vector3 GetClosestTargetDirection(CharacterController aFrom)
    {
        Vector3 d = aFrom.transform.forward;
        if (GetTargetableEnemyList().Count > 0)
        {
            Vector3 direction = GetClosestEnemy(aFrom.transform.position).transform.position - aFrom.transform.position;
            aFrom.transform.forward = direction.normalized;
            d = direction.normalized;
        }

        return d;
    }

    /// <summary>
    /// Transform overload with the same side effect: it rotates aFrom to face the nearest
    /// targetable enemy and returns that unit direction, or the current forward when there is none.
    /// </summary>
    public static Vector3 GetClosestTargetDirection(Transform aFrom)
    {
        Vector3 d = aFrom.forward;
        if (GetTargetableEnemyList().Count > 0)
        {
            Vector3 direction = GetClosestEnemy(aFrom.position).transform.position - aFrom.position;
            aFrom.forward = direction.normalized;
            d = direction.normalized;
        }

        return d;
    }

    /// <summary>
    /// Picks a point on a ring around aFrom in the XZ plane. Note that y is set to aYOffset as an
    /// absolute height, not added to aFrom's height.
    /// </summary>
    public static Vector3 GetRandomPositionAround(Transform aFrom, float aMaxRadius, float aMinRadius = 0.0f, float aYOffset = 0.7f)
    {
        Vector3 result = Vector2.zero;
        Vector2 randomPos = UnityEngine.Random.insideUnitCircle;
        randomPos.Normalize();
        // Random.Range(aMinRadius, aMaxRadius) gives a radius in [aMinRadius, aMaxRadius]. For
        // example min 1 and max 3 gives a radius between 1 and 3.
        randomPos *= UnityEngine.Random.Range(aMinRadius, aMaxRadius);
        result = new Vector3(randomPos.x, 0.0f, randomPos.y);
        result += aFrom.position;
        result.y = aYOffset;

        return result;
    }

    /// <summary>
    /// Aims at a random targetable character within aRadius if one exists; otherwise it uses a
    /// random ring point around aFrom with the defaults min 0 and y 0.7. aYOffset is then added
    /// either way. For example, with aYOffset 1 the fallback point gets y 1.7, while an enemy hit
    /// gets its own y plus 1.
    /// </summary>
    public static Vector3 GetRandomZoneTarget(CharacterController aFrom, float aRadius, int aLayerMask = (int)LayerMaskConstants.ENEMY, float aYOffset = 0)
    {
        Vector3 result = Vector3.zero;
        CharacterController lRandomEnnemy = GetRandomCharacterInRange(aFrom.transform.position, aRadius, aLayerMask);
        if (lRandomEnnemy != null)
        {
            result = lRandomEnnemy.transform.position;
        }
        else
        {
            result = GetRandomPositionAround(aFrom.transform, aRadius);
        }

        result.y += aYOffset;
        return result;
    }

    /// <summary>
    /// Unlike the normalized overloads, this scales insideUnitCircle directly, so points fill the
    /// whole disc of radius aRadius. y is taken from aCenter. A call with just a Vector3 and a
    /// float resolves to this overload and not to the one below.
    /// </summary>
    public static Vector3 GetRandomPositionAroundPosition(Vector3 aCenter, float aRadius)
    {
        Vector3 result = Vector2.zero;
        Vector2 randomPos = UnityEngine.Random.insideUnitCircle * aRadius;
        result = new Vector3(randomPos.x, 0.0f, randomPos.y);
        result += aCenter;

        return result;
    }

    public static Vector3 GetRandomPositionAroundPosition(Vector3 aFrom, float aMaxRadius, float aMinRadius = 0.0f, float aYOffset = 0.7f)
    {
        Vector3 result = Vector2.zero;
        Vector2 randomPos = UnityEngine.Random.insideUnitCircle;
        randomPos.Normalize();
        // The same radius formula as GetRandomPositionAround: the result lies in [aMinRadius,
        // aMaxRadius]. Normalizing insideUnitCircle first puts the point on the
        // circle edge, so the spread comes only from the radius.
        randomPos *= UnityEngine.Random.Range(aMinRadius, aMaxRadius);
        result = new Vector3(randomPos.x, 0.0f, randomPos.y);
        result += aFrom;
        result.y = aYOffset;

        return result;
    }

    /// <summary>
    /// The closest character within the sphere on aLayerMask, by full 3D squared distance, or null
    /// if the overlap finds none. Ties keep the highest index because of the backward scan and
    /// strict &lt;.
    /// </summary>
    public static CharacterController GetClosestCharacterInRange(Vector3 aOrigin, float aRange, int aLayerMask, List<CharacterController> aExceptedCharacter = null)
    {
        List<CharacterController> lMatchingChars = GetCharactersInRange(aOrigin, aRange, aLayerMask, aExceptedCharacter);

        float minDistance = float.MaxValue;
        CharacterController closestCharacter = null;
        for (int i = lMatchingChars.Count - 1; i >= 0; --i)
        {
            float distance = Vector3.SqrMagnitude(aOrigin - lMatchingChars[i].transform.position);
            if (distance < minDistance)
            {
                closestCharacter = lMatchingChars[i];
                minDistance = distance;
            }
        }

        return closestCharacter;
    }

    /// <summary>
    /// Same as GetClosestCharacterInRange but fixed to the enemy layer through GetEnemiesInRange's
    /// default mask.
    /// </summary>
    public static CharacterController GetClosestEnemyInRange(Vector3 aOrigin, float aRange, List<CharacterController> aExceptedCharacter = null)
    {
        List<CharacterController> lMatchingChars = GetEnemiesInRange(aOrigin, aRange, aExceptedCharacter);

        float minDistance = float.MaxValue;
        CharacterController closestCharacter = null;
        for (int i = lMatchingChars.Count - 1; i >= 0; --i)
        {
            float distance = Vector3.SqrMagnitude(aOrigin - lMatchingChars[i].transform.position);
            if (distance < minDistance)
            {
                closestCharacter = lMatchingChars[i];
                minDistance = distance;
            }
        }

        return closestCharacter;
    }

    /// <summary>
    /// Keeps the largest squared distance among enemies in range. The seed is 0 and the test is
    /// strict, so an enemy at exactly the origin is never returned; if that is the only candidate,
    /// the result is null.
    /// </summary>
    public static CharacterController GetFarthestEnemyInRange(Vector3 aOrigin, float aRange, List<CharacterController> aExceptedCharacter = null)
    {
        List<CharacterController> lMatchingChars = GetEnemiesInRange(aOrigin, aRange, aExceptedCharacter);

        float maxDistance = 0;
        CharacterController farthestEnnemy = null;
        for (int i = lMatchingChars.Count - 1; i >= 0; --i)
        {
            float distance = Vector3.SqrMagnitude(aOrigin - lMatchingChars[i].transform.position);
            if (distance > maxDistance)
            {
                farthestEnnemy = lMatchingChars[i];
                maxDistance = distance;
            }
        }

        return farthestEnnemy;
    }

    /// <summary>
    /// Layer-mask variant of GetFarthestEnemyInRange, with the same zero-distance rule.
    /// </summary>
    public static CharacterController GetFarthestCharacterInRange(Vector3 aOrigin, float aRange, int aLayerMask, List<CharacterController> aExceptedCharacter = null)
    {
        List<CharacterController> lMatchingChars = GetCharactersInRange(aOrigin, aRange, aLayerMask, aExceptedCharacter);

        float maxDistance = 0;
        CharacterController farthestEnnemy = null;
        for (int i = lMatchingChars.Count - 1; i >= 0; --i)
        {
            float distance = Vector3.SqrMagnitude(aOrigin - lMatchingChars[i].transform.position);
            if (distance > maxDistance)
            {
                farthestEnnemy = lMatchingChars[i];
                maxDistance = distance;
            }
        }

        return farthestEnnemy;
    }

    /// <summary>
    /// aAngle is a half-angle in degrees measured from aStart.forward: 30 gives a cosine of about
    /// 0.866 and accepts enemies up to 30 degrees to either side, a 60-degree cone. The test uses
    /// the 3D direction, so height differences count toward the angle, and a dot product equal to
    /// the threshold is rejected.
    /// </summary>
    public static List<CharacterController> GetEnemiesInCone(Transform aStart, float aAngle, float aRange)
    {
        List<CharacterController> lMatchingChars = new List<CharacterController>();
        List<CharacterController> lAllEnemies = GetEnemiesInRange(aStart.position, aRange);

        CharacterController lCharTested = null;
        for (int i = 0; i < lAllEnemies.Count; i++)
        {
            lCharTested = lAllEnemies[i];
            float lAnglAccepted = Mathf.Cos(aAngle * Mathf.Deg2Rad);
            Vector3 lDirectionChar = (lCharTested.transform.position - aStart.position).normalized;
            if (Vector3.Dot(aStart.forward, lDirectionChar) > lAnglAccepted && lCharTested.IsTargetable())
            {
                lMatchingChars.Add(lCharTested);
            }
        }

        return lMatchingChars;
    }

    /// <summary>
    /// Same cone test along aDirection. The dot product equals the cosine of the angle only when
    /// aDirection has unit length, so callers need to pass a normalized vector for aAngle to mean
    /// degrees.
    /// </summary>
    public static List<CharacterController> GetEnemiesInCone(Vector3 aStart, Vector3 aDirection, float aAngle, float aRange)
    {
        List<CharacterController> lMatchingChars = new List<CharacterController>();
        List<CharacterController> lAllEnemies = GetEnemiesInRange(aStart, aRange);

        CharacterController lCharTested = null;
        for (int i = 0; i < lAllEnemies.Count; i++)
        {
            lCharTested = lAllEnemies[i];
            float lAnglAccepted = Mathf.Cos(aAngle * Mathf.Deg2Rad);
            Vector3 lDirectionChar = (lCharTested.transform.position - aStart).normalized;
            if (Vector3.Dot(aDirection, lDirectionChar) > lAnglAccepted && lCharTested.IsTargetable())
            {
                lMatchingChars.Add(lCharTested);
            }
        }

        return lMatchingChars;
    }

    /// <summary>
    /// Returns the closest non-null enemy from aEnemiesToCheck whose flattened direction from
    /// aCenter lies strictly within a half-angle of aAxe, or null if none does. The half-angle is
    /// half the difference of the absolute bounds: start 90 and end 180 give 45. The slice is
    /// therefore centred on aAxe, not on the start angle. Ties keep the first enemy in list order.
    /// </summary>
    public static CharacterController GetNearestEnemyInGivenSlice(float aStartingAngle, float aEndingAngle, Vector3 aCenter, Vector3 aAxe, List<CharacterController> aEnemiesToCheck)
    {
        List<float> lDistances = new List<float>();
        //This list is used to get the enemy corresponding to the index of the closest distance
        List<CharacterController> lEnemyDistances = new List<CharacterController>();
        CharacterController lEnnemyChecked = null;
        CharacterController lClosestEnemy = null;
        // Zeroing y puts the axis in the same horizontal plane as the enemy directions, so
        // Vector3.Angle compares bearings only.
        aAxe.y = 0f;
        //0 degrees is center, so we need the available angle to be centered
        float lHalfAngle = (Mathf.Abs(Mathf.Abs(aEndingAngle) - Mathf.Abs(aStartingAngle))) * 0.5f;

        for (int i = 0; i < aEnemiesToCheck.Count; i++)
        {
            lEnnemyChecked = aEnemiesToCheck[i];
            if (lEnnemyChecked != null)
            {
                Vector3 lDirectionToEnemy = lEnnemyChecked.transform.position - aCenter;
                //Make sure the check is only in 2D
                lDirectionToEnemy.y = 0f;
                float lAngle = Vector3.Angle(lDirectionToEnemy, aAxe);
                if (lAngle < lHalfAngle)
                {
                    //If the enemy is in the given slice, adds it to the proper lists
                    lDistances.Add(Vector3.Distance(aCenter, lEnnemyChecked.transform.position));
                    lEnemyDistances.Add(lEnnemyChecked);
                }
            }
        }

        if (lDistances.Count > 0)
        {
            // IndexOf finds the first position of the minimum, and the two lists were filled in
            // step, so that index selects the matching enemy.
            float lClosestDist = lDistances.Min();
            int index = lDistances.IndexOf(lClosestDist);
            lClosestEnemy = lEnemyDistances.ElementAt(index);
        }

        return lClosestEnemy;
    }

    public static float GetDistanceWithGround(Vector3 aPosition)
    {
        RaycastHit lRayhit;
        // The cast starts one unit above the position and goes down up to 50 units on the ground
        // layer mask. The result includes that extra unit. For example, ground 2 below gives 3. A
        // miss returns 0.
        if (Physics.Raycast((aPosition + Vector3.up), -Vector3.up, out lRayhit, 50, (int)LayerMaskConstants.GROUND))
        {
            return Vector3.Magnitude((aPosition + Vector3.up) - lRayhit.point);
        }

        return 0;
    }

    /// <summary>
    /// Splits a full turn into aNbOfSetions equal slices and returns one entry per slice: the
    /// closest enemy in it, or null. With 4 sections each slice is 90 degrees, and slice i is
    /// searched within 45 degrees of aAxe turned by (i-1) times 90 degrees about the y axis.
    /// Enemies are gathered once by GetEnemiesInRange, so an enemy near a boundary can appear in
    /// more than one slice.
    /// </summary>
    public static List<CharacterController> GetNearestEnemiesInCircleSlices(int aNbOfSetions, float aCircleRadius, Vector3 aCenter, Vector3 aAxe)
    {
        List<CharacterController> lClosestEnemies = new List<CharacterController>();
        //Get all the enemies in the desired circle range
        List<CharacterController> lEnnemiesInRange = GetEnemiesInRange(aCenter, aCircleRadius);
        //Get angle size from the total angle and the desired numberr of slices
        float lAngleSize = (Mathf.PI * 2f / aNbOfSetions) * Mathf.Rad2Deg;
        for (int i = 1; i <= aNbOfSetions; i++)
        {
            //Find the closest enemy from that circle portion
            lClosestEnemies.Add(GetNearestEnemyInGivenSlice(lAngleSize * (i - 1), lAngleSize * i, aCenter, Quaternion.Euler(new Vector3(0f, lAngleSize * (i - 1), 0f)) * aAxe, lEnnemiesInRange));
        }

        return lClosestEnemies;
    }

    /// <summary>
    /// Reads the manager's full enemy list on every pass, not a filtered copy, and keeps non-dead
    /// enemies whose EnemyController reports IsAlly. Targetability is not checked.
    /// </summary>
    public static List<CharacterController> GetAllyEnemies()
    {
        List<CharacterController> allyEnemyList = new List<CharacterController>();

        CharacterController lCurrentEnemy = null;
        for (int i = 0; i < CombatManager.Instance.GetEnemyList().Count; ++i)
        {
            lCurrentEnemy = CombatManager.Instance.GetEnemyList()[i];
            if (!lCurrentEnemy.IsDead() && lCurrentEnemy.GetEnemyController().IsAlly())
            {
                allyEnemyList.Add(lCurrentEnemy);
            }
        }

        return allyEnemyList;
    }

    /// <summary>
    /// Places aNbOfElement points around aFrom, one per equal angular segment, starting from a
    /// random angle. When aWantRandom is false, every point sits at aMaxDistance and evenly spaced:
    /// with 4 elements, the angles are start, start + PI/2, and so on. Each point is raised by
    /// aYOffset and passed through CombatManager's GetClosestPositionInArenaForObject before it is
    /// stored. A count of zero returns an empty array.
    /// </summary>
    public static Vector3[] GetPositionInCircleSlices(Vector3 aFrom, int aNbOfElement, float aMinDistance, float aMaxDistance, float aYOffset = 10f, bool aWantRandom = true)
    {
        Vector3[] positions = new Vector3[aNbOfElement];

        float cst2PI = Mathf.PI * 2;
        float segmentRadian = cst2PI / aNbOfElement;
        float dirRadians = UnityEngine.Random.Range(0f, cst2PI);

        float distance;
        for (int i = 0; i < aNbOfElement; ++i)
        {
            distance = aWantRandom ? UnityEngine.Random.Range(aMinDistance, aMaxDistance) : aMaxDistance;
            dirRadians = aWantRandom ? UnityEngine.Random.Range(dirRadians, dirRadians + (segmentRadian - 1)) : dirRadians;

            Vector3 dir = new Vector3(aFrom.x + Mathf.Cos(dirRadians) * distance, aFrom.y + aYOffset, aFrom.z + Mathf.Sin(dirRadians) * distance);
            dir = CombatManager.Instance.GetClosestPositionInArenaForObject(null, dir, 0);
            // The step is added after each point is built, so the next segment's angle starts one
            // segment past the current, possibly randomized, angle.
            dirRadians += segmentRadian;
            positions[i] = dir;
        }

        return positions;
    }

    /// <summary>
    /// a_Ratio is a fraction of the HUD camera's pixel size, for example (0.5, 0.5) for its centre,
    /// but the ray is cast from CombatManager's camera. If the ground raycast misses, lHit keeps
    /// its default value and the returned point is Vector3.zero.
    /// </summary>
    public static Vector3 GetWorldPositionByRatio(Camera a_HudCamera, Vector2 a_Ratio, float a_RaycastDistance = 100.0f)
    {
        Ray lArenaCenterRay = CombatManager.Instance.GetCamera.ScreenPointToRay(new Vector3(a_HudCamera.pixelWidth * a_Ratio.x, a_HudCamera.pixelHeight * a_Ratio.y, 0));
        RaycastHit lHit;
        Physics.Raycast(lArenaCenterRay, out lHit, a_RaycastDistance, (int)LayerMaskConstants.GROUND);

        return lHit.point;
    }

    /// <summary>
    /// Extra push along x beyond an arena-limit hit, multiplied by the ray's sign so it always
    /// points the way the ray travelled.
    /// </summary>
    private static Vector3 OUT_OF_SCREEN_OFFSET = new Vector3(10f, 0f, 0f);

    /// <summary>
    /// Casts horizontally from the enemy toward the far side of the combat centre and returns a
    /// point past the arena limit it hits. An enemy at or to the right of the centre casts toward
    /// -x. On a hit, the result is the hit point moved 10 further. On a miss within 60 units, for
    /// an enemy at x 3 with the centre at x 0, it returns (-30, centre y, enemy z), because 5 times
    /// 6 is 30.
    /// </summary>
    public static Vector3 GetOppositeOutScreenPos(Vector3 aEnemyPos, Vector3 aCombatCenter)
    {
        RaycastHit lRayHit;
        float lDirection = 1;
        if (aEnemyPos.x >= aCombatCenter.x)
        {
            lDirection = -1;
        }

        Ray lRay = new Ray(aEnemyPos, Vector3.right * lDirection);

        if (Physics.Raycast(lRay, out lRayHit, 60f, (int)LayerMaskConstants.ARENA_LIMIT))
        {
            return lRayHit.point + OUT_OF_SCREEN_OFFSET * lDirection;
        }
        else
        {
            return new Vector3(aCombatCenter.x, aCombatCenter.y, aEnemyPos.z) + NO_RAY_OUT_OF_SCREEN_OFFSET * lDirection * 6.0f;
        }
    }

    /// <summary>
    /// Fallback offset used when the arena-limit ray misses; callers scale it by 6 or 2.
    /// </summary>
    private static Vector3 NO_RAY_OUT_OF_SCREEN_OFFSET = new Vector3(5f, 0f, 0f);

    /// <summary>
    /// Casts from the combat centre toward the enemy's side and returns a point 10 units back
    /// inside from the arena limit it hits. An enemy left of the centre casts toward -x, and one
    /// exactly on the centre casts toward +x. If nothing is hit within 30 units, the result is the
    /// centre moved 10 units toward the enemy's side.
    /// </summary>
    public static Vector3 GetClosestPosInZone(Vector3 aEnemyPos, Vector3 aCombatCenter)
    {
        RaycastHit lRayHit;
        float lDirection = 1;
        if (aEnemyPos.x < aCombatCenter.x)
        {
            lDirection = -1;
        }

        Ray lRay = new Ray(aCombatCenter, Vector3.right * lDirection);

        if (Physics.Raycast(lRay, out lRayHit, 30f, (int)LayerMaskConstants.ARENA_LIMIT))
        {
            return lRayHit.point + OUT_OF_SCREEN_OFFSET * -lDirection;
        }
        else
        {
            return aCombatCenter + NO_RAY_OUT_OF_SCREEN_OFFSET * lDirection * 2.0f;
        }
    }

    /// <summary>
    /// Each vector is a random disc point scaled by a random factor between 1 and aCircleRadius, so
    /// its horizontal length is below aCircleRadius and can come close to zero. The vertical part
    /// is drawn independently between aMinHeight and aMaxHeight.
    /// </summary>
    public static Vector3[] GetRandomVelocities(int aNbOfVectors, float aMinHeight, float aMaxHeight, float aCircleRadius)
    {
        Vector3[] lVelocities = new Vector3[aNbOfVectors];
        for (int i = 0; i < aNbOfVectors; i++)
        {
            Vector2 lRandomPos = UnityEngine.Random.insideUnitCircle * UnityEngine.Random.Range(1f, aCircleRadius);
            lVelocities[i] = new Vector3(lRandomPos.x, UnityEngine.Random.Range(aMinHeight, aMaxHeight), lRandomPos.y);
        }

        return lVelocities;
    }

    /// <summary>
    /// Filters aListToLookInto to targetable characters whose distance from aOriginPosition,
    /// measured in the horizontal plane, is strictly below aRange. Each position is flattened to
    /// the origin's height before the test, so vertical separation is ignored. Comparing squared
    /// magnitudes against sqrRange gives the same result as comparing distances, without a square
    /// root.
    /// </summary>
    public static List<CharacterController> FindEnemiesInRange(Vector3 aOriginPosition, float aRange, List<CharacterController> aListToLookInto)
    {
        Vector3 characterPos;
        List<CharacterController> characters = new List<CharacterController>();
        float sqrRange = aRange.uSquared();
        aListToLookInto.uForEach(delegate(CharacterController aCharacter)
        {
            if (!aCharacter.IsTargetable())
            {
                return;
            }

            characterPos = aCharacter.Position;
            characterPos.y = aOriginPosition.y;
            if ((aOriginPosition - characterPos).sqrMagnitude < sqrRange)
            {
                characters.Add(aCharacter);
            }
        });

        return characters;
    }

    /// <summary>
    /// Same flattened, strict range test as the overload above, applied to the manager's full enemy
    /// list.
    /// </summary>
    public static List<CharacterController> FindEnemiesInRange(Vector3 aOriginPosition, float aRange)
    {
        Vector3 characterPos;
        List<CharacterController> characters = new List<CharacterController>();
        float sqrRange = aRange.uSquared();
        CombatManager.Instance.GetEnemyList().uForEach(delegate(CharacterController aCharacter)
        {
            if (!aCharacter.IsTargetable())
            {
                return;
            }

            characterPos = aCharacter.Position;
            characterPos.y = aOriginPosition.y;
            if ((aOriginPosition - characterPos).sqrMagnitude < sqrRange)
            {
                characters.Add(aCharacter);
            }
        });

        return characters;
    }

    /// <summary>
    /// returns all ennemies in a range
    /// </summary>
    /// <param name="aOriginPosition"></param>
    /// <param name="aRange"></param>
    /// <returns></returns>
    public static List<CharacterController> FindEnemiesInRange(Vector3 aOriginPosition, Range aRange)
    {
        // An annulus test: an enemy is kept only when its flattened squared distance is strictly
        // between Min squared and Max squared. With Min 2 and Max 5, the bounds are 4 and 25, so
        // an enemy exactly 2 or 5 away is left out.
        Vector3 characterPos;
        List<CharacterController> characters = new List<CharacterController>();
        float sqrRangeMin = aRange.Min.uSquared();
        float sqrRangeMax = aRange.Max.uSquared();
        float lDist = 0;
        CombatManager.Instance.GetEnemyList().uForEach(delegate(CharacterController aCharacter)
        {
            if (!aCharacter.IsTargetable())
            {
                return;
            }

            characterPos = aCharacter.Position;
            characterPos.y = aOriginPosition.y;
            lDist = (characterPos - aOriginPosition).sqrMagnitude;
            if (lDist < sqrRangeMax && lDist > sqrRangeMin)
            {
                characters.Add(aCharacter);
            }
        });

        return characters;
    }

    /// <summary>
    /// returns all ennemies in an area
    /// </summary>
    /// <param name="aPoints"></param>
    /// <returns></returns>
    public static List<CharacterController> FindEnemiesInArea(params Vector3[] aPoints)
    {
        List<CharacterController> characters = new List<CharacterController>();
        CombatManager.Instance.GetEnemyList().uForEach(delegate(CharacterController aCharacter)
        {
            if (!aCharacter.IsTargetable())
            {
                return;
            }

            // The polygon test uses the character's Position on the ground plane.
            if (aCharacter.Position.IsInsidePoly(aPoints))
            {
                characters.Add(aCharacter);
            }
        });

        return characters;
    }

    /// <summary>
    /// returns all knight and allies in an area
    /// </summary>
    /// <param name="aPoints"></param>
    /// <returns></returns>
    public static List<CharacterController> FindKnightAndAlliesInArea(params Vector3[] aPoints)
    {
        // Knights are gathered before allies, so the result lists all matching knights first. A
        // character found in both lists would be added twice.
        List<CharacterController> characters = new List<CharacterController>();
        CombatManager.Instance.GetKnightList().uForEach(delegate(KnightController aCharacter)
        {
            if (!aCharacter.IsTargetable())
            {
                return;
            }

            if (aCharacter.Position.IsInsidePoly(aPoints))
            {
                characters.Add(aCharacter);
            }
        });

        CombatManager.Instance.GetAllyList().uForEach(delegate(CharacterController aCharacter)
        {
            if (!aCharacter.IsTargetable())
            {
                return;
            }

            if (aCharacter.Position.IsInsidePoly(aPoints))
            {
                characters.Add(aCharacter);
            }
        });

        return characters;
    }

    /// <summary>
    /// returns all knight and allies in a range
    /// </summary>
    /// <param name="aOriginPosition"></param>
    /// <param name="aRange"></param>
    public static List<CharacterController> FindKnightAndAlliesInRange(Vector3 aOriginPosition, float aRange)
    {
        // Uses the same flattened, strict range test as FindEnemiesInRange, over knights and then
        // allies. The characterPos variable is shared by both delegates, which is safe here
        // because they run one after the other.
        Vector3 characterPos;
        List<CharacterController> characters = new List<CharacterController>();
        float sqrRange = aRange.uSquared();
        CombatManager.Instance.GetKnightList().uForEach(delegate(KnightController aCharacter)
        {
            if (!aCharacter.IsTargetable())
            {
                return;
            }

            characterPos = aCharacter.Position;
            characterPos.y = aOriginPosition.y;
            if ((aOriginPosition - characterPos).sqrMagnitude < sqrRange)
            {
                characters.Add(aCharacter);
            }
        });

        CombatManager.Instance.GetAllyList().uForEach(delegate(CharacterController aCharacter)
        {
            if (!aCharacter.IsTargetable())
            {
                return;
            }

            characterPos = aCharacter.Position;
            characterPos.y = aOriginPosition.y;
            if ((aOriginPosition - characterPos).sqrMagnitude < sqrRange)
            {
                characters.Add(aCharacter);
            }
        });

        return characters;
    }

    /// <summary>
    /// Stops at the first targetable enemy that passes the flattened range test; the uFind result
    /// is only checked against null, and the enemy itself is discarded.
    /// </summary>
    public static bool CheckForEnemyInRange(Vector3 aOriginPosition, float aRange)
    {
        Vector3 characterPos;
        float sqrRange = aRange.uSquared();
        CharacterController charController = CombatManager.Instance.GetEnemyList().uFind(delegate(CharacterController aCharacter)
        {
            if (aCharacter.IsTargetable())
            {
                characterPos = aCharacter.Position;
                characterPos.y = aOriginPosition.y;
                if ((aOriginPosition - characterPos).sqrMagnitude < sqrRange)
                {
                    return true;
                }
            }

            return false;
        });

        if (charController != null)
        {
            return true;
        }
        return false;
    }

    public static bool CheckForKnightAndAlliesInRange(Vector3 aOriginPosition, float aRange)
    {
        Vector3 characterPos;
        float sqrRange = aRange.uSquared();
        CharacterController charController = CombatManager.Instance.GetKnightList().uFind(delegate(KnightController aCharacter)
        {
            if (aCharacter.IsTargetable())
            {
                characterPos = aCharacter.Position;
                characterPos.y = aOriginPosition.y;
                if ((aOriginPosition - characterPos).sqrMagnitude < sqrRange)
                {
                    return true;
                }
            }

            return false;
        });

        // Allies are searched only when no knight matched, so the ally pass is skipped whenever a
        // knight is already in range.
        if (charController == null)
        {
            charController = CombatManager.Instance.GetAllyList().uFind(delegate(CharacterController aCharacter)
            {
                if (aCharacter.IsTargetable())
                {
                    characterPos = aCharacter.Position;
                    characterPos.y = aOriginPosition.y;
                    if ((aOriginPosition - characterPos).sqrMagnitude < sqrRange)
                    {
                        return true;
                    }
                }

                return false;
            });

        }

        if (charController != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first alive enemy, in list order, that is an EnemyController with IsBoss set, or
    /// null. Entries of any other CharacterController type fail the as cast and are skipped.
    /// </summary>
    public static CharacterController GetBoss()
    {
        CharacterController lFoundBoss = null;
        List<CharacterController> lEnemies = GetAliveEnemyList();
        for (int i = 0; i < lEnemies.Count; i++)
        {
            EnemyController lEnemyController = lEnemies[i] as EnemyController;
            if (lEnemyController != null && lEnemyController.IsBoss)
            {
                lFoundBoss = lEnemyController;
                break;
            }
        }

        return lFoundBoss;
    }

    /// <summary>
    /// Edits aList in place and returns the same instance, so the caller's list loses the
    /// exceptions. The backward loop keeps RemoveAt from skipping elements, and every copy of an
    /// excepted entry is removed.
    /// </summary>
    public static List<CharacterController> FilterExceptions(List<CharacterController> aList, List<CharacterController> aExceptions)
    {
        for (int i = aList.Count - 1; i >= 0; --i)
        {
            if (aExceptions.Contains(aList[i]))
            {
                aList.RemoveAt(i);
            }
        }
        return aList;
    }

    /// <summary>
    /// Scans the targetable enemies for the highest HP, and the first one wins a tie. lMaxHP starts
    /// at -1, so an enemy at 0 HP can still be chosen. On an empty list lIndex stays 0, the check 0
    /// &lt; 0 fails, and null is returned.
    /// </summary>
    public static CharacterController GetEnemyWithHighestHP()
    {
        int lIndex = 0;
        int lMaxHP = -1;
        int lCurrHP = 0;
        List<CharacterController> enemies = GetTargetableEnemyList();
        for (int i = 0; i < enemies.Count; i++)
        {
            lCurrHP = enemies[i].HP;
            if (lCurrHP > lMaxHP)
            {
                lMaxHP = lCurrHP;
                lIndex = i;
            }
        }

        return lIndex < enemies.Count ? enemies[lIndex] : null;
    }

    /// <summary>
    /// Enemies in range on the enemy layer, minus bosses and elites. The flagged ones are collected
    /// first and removed in a second pass, so the first loop's indices stay valid while it runs.
    /// </summary>
    public static List<CharacterController> GetEnemiesInRangeExceptBoss(Vector3 aStartPos, float aRange)
    {
        List<CharacterController> enemies = new List<CharacterController>();
        List<CharacterController> exceptions = new List<CharacterController>();
        enemies = GetEnemiesInRange(aStartPos, aRange);
        for (int i = 0; i < enemies.Count; i++)
        {
            EnemyController lEnemyController = enemies[i] as EnemyController;
            if (lEnemyController.IsBoss || lEnemyController.IsElite)
            {
                exceptions.Add(lEnemyController);
            }
        }

        for (int i = 0; i < exceptions.Count; i++)
        {
            enemies.Remove(exceptions[i]);
        }

        return enemies;
    }

    /// <summary>
    /// Same two-pass boss and elite removal as GetEnemiesInRangeExceptBoss, applied to the whole
    /// targetable enemy list instead of a physics range.
    /// </summary>
    public static List<CharacterController> GetTragetableEnemiesExceptBoss()
    {
        List<CharacterController> enemies = new List<CharacterController>();
        List<CharacterController> exceptions = new List<CharacterController>();
        enemies = GetTargetableEnemyList();
        for (int i = 0; i < enemies.Count; i++)
        {
            EnemyController lEnemyController = enemies[i] as EnemyController;
            if (lEnemyController.IsBoss || lEnemyController.IsElite)
            {
                exceptions.Add(lEnemyController);
            }
        }

        for (int i = 0; i < exceptions.Count; i++)
        {
            enemies.Remove(exceptions[i]);
        }

        return enemies;
    }

    /// <summary>
    /// Keeps each alive enemy that has a component of type T on its own GameObject. Presence alone
    /// decides, and the component's state is not read, so T is used purely as a marker for the
    /// status.
    /// </summary>
    public static List<CharacterController> GetStatusAffectedEnemies<T>()
    {
        List<CharacterController> lEffectedEnemies = new List<CharacterController>();
        List<CharacterController> lEnemies = GetAliveEnemyList();
        for (int i = 0; i < lEnemies.Count; i++)
        {
            CharacterController charController = lEnemies[i];
            T lStatus = charController.GetComponent<T>();
            if (lStatus != null)
            {
                lEffectedEnemies.Add(charController);
            }
        }

        return lEffectedEnemies;
    }

    #endregion
}
