using System;

namespace BelmeZa
{
	/// <summary>
	/// Event field that needs no creation: an unset one invokes nothing.
	/// </summary>
	public struct AllalorEvent<T1, T2>
	{
		private Action<T1, T2> m_Action;

		public static AllalorEvent<T1, T2> operator +(AllalorEvent<T1, T2> aEvent, Action<T1, T2> aAction)
		{
			aEvent.m_Action += aAction;
			return aEvent;
		}

		public static AllalorEvent<T1, T2> operator -(AllalorEvent<T1, T2> aEvent, Action<T1, T2> aAction)
		{
			aEvent.m_Action -= aAction;
			return aEvent;
		}

		public void Invoke(T1 aArg1, T2 aArg2)
		{
			if (m_Action != null)
			{
				m_Action(aArg1, aArg2);
			}
		}

		public void Clear()
		{
			m_Action = null;
		}
	}
}
