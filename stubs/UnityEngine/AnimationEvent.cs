// Engine stand-in: AnimationEvent, an event of a clip (its time, the method it calls and its argument) and the parameters handed
// to that method; fired, it calls the method on the scripts of the animated object as the engine does.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; } = "";
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public string stringParameter { get; set; } = "";
		public Object objectReferenceParameter { get; set; }
		public SendMessageOptions messageOptions { get; set; }
		public AnimatorClipInfo animatorClipInfo { get; set; }

		/// Calls the method on every script of the object that has it (disabled ones too), with what its parameter takes: this
		/// event, the float, the int (an enum from it), the string or the object; an error when none has it and one is required.
		internal void Send(GameObject go, AnimationClip clip, AnimatorClipInfo clipInfo)
		{
			AnimationEvent lArg = (AnimationEvent)MemberwiseClone();
			lArg.animatorClipInfo = clipInfo;
			bool lFound = false;
			foreach (MonoBehaviour lMb in go.m_Components.OfType<MonoBehaviour>().ToArray())
			{
				MethodInfo lMethod = MonoBehaviour.FindMethod(lMb.GetType(), functionName);
				if (lMethod == null || lMb.m_Destroyed) continue;
				lFound = true;
				object[] lArgs = null;
				if (lMethod.GetParameters().Length == 1)
				{
					Type t = lMethod.GetParameters()[0].ParameterType;
					object lValue = t == typeof(AnimationEvent) ? lArg : t == typeof(float) ? floatParameter : t == typeof(int) ? intParameter
						: t.IsEnum ? Enum.ToObject(t, intParameter) : t == typeof(string) ? stringParameter : objectReferenceParameter;
					if (lValue != null && !t.IsInstanceOfType(lValue))
					{
						Debug.LogError("Failed to call function " + functionName + " of class " + lMb.GetType().Name + ": its parameter type " + t.Name + " is not one an AnimationEvent can pass.");
						continue;
					}
					lArgs = new[] { lValue };
				}
				try
				{
					// A method returning IEnumerator is started as a coroutine, as the engine does.
					var lRoutine = lMethod.Invoke(lMb, lArgs) as System.Collections.IEnumerator;
					if (lRoutine != null) lMb.StartCoroutine(lRoutine);
				}
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
			if (!lFound && messageOptions == SendMessageOptions.RequireReceiver)
				Debug.LogError("'" + go.name + "' AnimationEvent '" + functionName + "' on animation '" + clip.name + "' has no receiver! Are you missing a component?");
		}
	}
}
