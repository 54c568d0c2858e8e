/// <summary>
/// Knocks a MechController onto its back for the effect's duration: Init plays the "FalledOnBehind"
/// trigger and registers a STUNNED crowd control, and EffectDone plays "GetUp" and releases it.
/// Stacked copies on one object share a single crowd control, because only a lone component starts
/// it and only the last one ends it.
/// </summary>
public class FallOnBottomEffect : CrowdControlEffect
	{

		public FallOnBottomEffect()
		{
		}

		public override void Init(StatusEffectData aData)
		{
			base.Init(aData);
            // The array includes this component, so a length of 1 means no other fall is already
            // running; a second copy added meanwhile only runs the base setup.
            FallOnBottomEffect[] effects = GetComponents<FallOnBottomEffect>();
            if (effects.Length <= 1)
            {
                if(m_Controller is MechController)
                {
                    m_Controller.GetAnimator().SetTrigger("FalledOnBehind");
                    m_Controller.GetCrowdControlled(new CrowdControlledInfo("FallOnBottomEffect", null, ECrowdControlPriority.STUNNED, aData.m_PowerColor, new CrowdControlParams() { m_Duration = aData.m_Duration, m_Icon = EFX.STUNNED_FX }));
                }
            }
        }

        protected override void EffectDone()
        {
            // Checked before base.EffectDone so that, while another copy remains, the crowd
            // control and the fallen animation stay in place for it.
            FallOnBottomEffect[] effects = GetComponents<FallOnBottomEffect>();
            if (effects.Length <= 1)
            {
                m_Controller.GetAnimator().SetTrigger("GetUp");
                m_Controller.ReleaseCrowdControl("FallOnBottomEffect");
            }
            base.EffectDone();
        }
    }
