using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays or stops a spike's animations and particles when its state changes.
/// </summary>
public class MerlokStoneSpike : MonoBehaviour
{
	public List<ParticleSystem> BaseFxes;
	public List<Animation> BaseAnimations;
	public List<ParticleSystem> DisappearFxes;

    /// <summary>
    /// Enable all animation during a new threat state
    /// </summary>
    public void Activate()
	{
		SetAnim(BaseAnimations, true);
		SetFx(BaseFxes, true);
		// Disappear particles are stopped on activation so a reused spike does not show them.
		SetFx(DisappearFxes, false);
	}

    /// <summary>
    /// Kill all animation and play disappear fx
    /// </summary>
    public void Deactivate()
	{
		SetAnim(BaseAnimations, false);
		SetFx(BaseFxes, false);
		SetFx(DisappearFxes, true);		
	}

    /// <summary>
    /// Allows to set all FX from the attached prefab based on a select input criteria
    /// </summary>
    /// <param name="aFxList">The given fx being affected</param>
    /// <param name="aSetToPlay">The criteria in which the FX follows</param>
    private void SetFx(List<ParticleSystem> aFxList, bool aSetToPlay)
	{
		foreach (ParticleSystem ps in aFxList)
		{
			// Null entries are skipped; SetAnim has no such check, so the animation lists must not
			// hold null.
			if (ps == null)
				continue;

			if (aSetToPlay)
				ps.Play(true);
			else
				ps.Stop(true);
		}
	}

    /// <summary>
    /// Allows to set all FX from the attached animations based on a select input criteria
    /// </summary>
    /// <param name="aAnims"></param>
    /// <param name="aSetToPlay"></param>
    private void SetAnim(List<Animation> aAnims, bool aSetToPlay)
    {
        foreach (Animation anim in aAnims)
        {
            if (aSetToPlay)
            {
                anim.gameObject.SetActive(true);
                anim.Play();
            }
            else
            {
                // Rewind before deactivating, so the next Play starts from the first frame.
                anim.Stop();
                anim.Rewind();
                anim.gameObject.SetActive(false);
            }
        }
    }
}
