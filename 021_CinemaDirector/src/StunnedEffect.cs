/// <summary>
/// Stuns the controller through a "Stun" crowd control that runs StunBehavior with the data's
/// duration, pool name and power color. The icon defaults to STUNNED_FX unless the data is a
/// StunnedEffectData carrying its own. Only a lone StunnedEffect on the object starts the stun, and
/// only the last one releases it, so stacked stuns share one crowd control.
/// </summary>
public class StunnedEffect : CrowdControlEffect
	{
		
		public StunnedEffect()
		{
		}
		
		public override void Init(StatusEffectData aData)
		{
			base.Init(aData);
            
            EFX icon = EFX.STUNNED_FX;
            if (aData is StunnedEffectData)
            {                
                icon = ((StunnedEffectData)aData).m_Icon;
            }

            StunnedEffect[] stuns = GetComponents<StunnedEffect>();
            if (stuns.Length <= 1)
            {
                m_Controller.GetCrowdControlled(new CrowdControlledInfo("Stun", typeof(StunBehavior), ECrowdControlPriority.STUNNED, aData.m_PowerColor, new CrowdControlParams() { m_Duration = aData.m_Duration, m_Icon = icon, m_PoolName = aData.m_PoolName }));
            }
        }

        protected override void EffectDone()
        {
            StunnedEffect[] stuns = GetComponents<StunnedEffect>();
            if (stuns.Length <= 1)
            {                 
                m_Controller.ReleaseCrowdControl("Stun");
            }
            base.EffectDone();
        }
    }
