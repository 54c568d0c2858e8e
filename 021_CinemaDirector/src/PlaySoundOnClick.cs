using UnityEngine;
using BelmeZa;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// This script will play a sound when the button is clicked. This sound can be set per button.
/// </summary>
[ExecuteInEditMode]
public class PlaySoundOnClick : MonoBehaviour 
{
	/// <summary>
	/// Store a reference to the Sound Effect ID in the C# enumeration.
	/// </summary>
	public ESFX m_SoundToPlay;

	/// <summary>
	/// Refers to the button that should trigger the sound effect.
	/// </summary>
	public Button ButtonToTrigger;

	/// <summary>
	/// Let the game know if this script should override, if present, the current Event Trigger associated with the GameObject
	/// </summary>
	public bool m_DontApplyEventTrigger;

	/// <summary>
	/// used in combination with eventTrigger creation. Should the trigger be on onPointerDown or onPointerClick.
	/// </summary>
	public bool m_OnPointerDown;

	/// <summary>
	/// Event trigger - should this script also select the UI GameObject.
	/// </summary>
	public bool m_SelectGameObject;

	/// <summary>
	/// If the button is 'Negation' what sound should be played.
	/// </summary>
	public ESFX m_NegationSoundToPlay = ESFX.NegationButtonClick;

	/// <summary>
	/// Is the button active?
	/// </summary>
	public bool ButtonIsActive = true;

	/// <summary>
	/// Backups the state of the last interactable for the button.
	/// </summary>
	bool m_LasteInteractableState = true;

	/// <summary>
	/// On start, check if the button reference is valid, if it is, add the basic click event listener.
	/// </summary>
	void Start()
	{
		// Falls back to a Button on the same GameObject when none is assigned in the inspector.
		if (ButtonToTrigger == null)
		{
			ButtonToTrigger = gameObject.GetComponent<Button>();
		}

		if (ButtonToTrigger != null)
		{
			// The listener is added once in Start and never removed, so the component must not be
			// re-added at runtime on the same button.
			ButtonToTrigger.onClick.AddListener(OnClick);
		}
	}

	/// <summary>
	/// If the button interactable state is different from the last update call, update the state accordingly.
	/// Also, verify if the state should add or remove the event trigger.
	/// </summary>
	public void Update()
	{
		if (null != ButtonToTrigger)
		{
			// The class runs in edit mode, so this guard keeps triggers from being added or
			// destroyed while editing.
			if(Application.isPlaying)
			{
				// Acts only on a change of interactable state, not every frame.
				if (m_LasteInteractableState != ButtonToTrigger.IsInteractable())
				{
					// Going from interactable to not adds a trigger that plays the refusal sound;
					// any other change removes it.
					if (m_LasteInteractableState && !m_DontApplyEventTrigger)
					{
						AddEventTrigger();
					} 
					else
					{
						RemoveEventTrigger();
					}
				}
				
				// Stored after handling so the next frame compares against the current state.
				m_LasteInteractableState = ButtonToTrigger.IsInteractable();
			}
		}
	}

	/// <summary>
	/// The button OnClick listener, this method should play the correct sound.
	/// </summary>
	void OnClick()
	{
		// ButtonIsActive is separate from interactable: a clickable but logically inactive button
		// plays the negation sound.
		if (ButtonIsActive)
		{
			if (m_SoundToPlay != ESFX.None)
			{
				MonoSingleton<AudioManager>.Instance.PlaySound(m_SoundToPlay.ToString(), 1f, 0f, 0f);
			}
		}
		else
		{
			if (m_NegationSoundToPlay != ESFX.None)
			{
				MonoSingleton<AudioManager>.Instance.PlaySound(m_NegationSoundToPlay.ToString(), 1f, 0f, 0f);
			}
		}
	}

	/// <summary>
	/// Event trigger OnClick listener, this method should play the correct sound and select the GameObject, enabling OnSubmit events.
	/// </summary>
	public void OnNegativeClick (BaseEventData baseEvent)
	{
		if (m_NegationSoundToPlay != ESFX.None)
		{
			MonoSingleton<AudioManager>.Instance.PlaySound(m_NegationSoundToPlay.ToString(), 1f, 0f, 0f);
		}

		//Enable the OnSubmit interactivity, which is applied in the PaginationScreen
		if(m_SelectGameObject)
		{
			// Selecting the object lets submit input reach it even though the button itself is not
			// interactable.
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	/// <summary>
	/// destroys the event trigger if a OnDestroy is present. Avoid unused memory issues.
	/// </summary>
	void OnDestroy()
	{
		// Also removes an EventTrigger this script did not create, if one is on the object.
		RemoveEventTrigger();
	}

	/// <summary>
	/// Removes the event trigger from the current object if one is found.
	/// </summary>
	void RemoveEventTrigger()
	{
		EventTrigger myEventTrigger = GetComponent<EventTrigger>();
		if (myEventTrigger != null)
		{
			Destroy(myEventTrigger);
		}
	}

	/// <summary>
	/// Adds the event trigger to the current GameObject.
	/// </summary>
	void AddEventTrigger()
	{
		// An existing EventTrigger is left untouched, so no negation entry is added to it.
		EventTrigger myEventTrigger = GetComponent<EventTrigger>();
		//First we verify if this object already contains the event trigger component
		if (myEventTrigger == null)
		{
			//If it doesn't we add the component
			myEventTrigger = gameObject.AddComponent<EventTrigger>();
			
			//Null VO
			if (myEventTrigger.triggers == null)
			{
				myEventTrigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry>();
			}
			
			//We first create a new entry (the wrapper and the callback for the event).
			EventTrigger.Entry newEntry = new EventTrigger.Entry();
			if (m_OnPointerDown)
			{
				newEntry.eventID = EventTriggerType.PointerDown;
			}
			else
			{
				newEntry.eventID = EventTriggerType.PointerClick;
			}
			
			//The callback - OnNegativeClick
			newEntry.callback = new EventTrigger.TriggerEvent ();
			// Fires on a disabled button, where Button.onClick would not be raised.
			newEntry.callback.AddListener(OnNegativeClick);
			
			//Finally, we add the trigger to our event trigger component
			myEventTrigger.triggers.Add(newEntry);
		}
	}
}
