// Stand-in for the Unity engine: UnityEngine.UI selectables (Selectable, Button, Toggle, Slider, InputField); state only.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		Image targetImage;
		public bool interactable { get; set; } = true;
		public Transition transition { get; set; } = Transition.ColorTint;
		public Image image { get { return targetImage != null ? targetImage : (targetImage = GetComponent<Image>()); } set { targetImage = value; } }
		public virtual bool IsInteractable() { return interactable; }
		// there is no pointer: nothing is ever held down
		protected bool IsPressed() { return false; }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on = true;   // a toggle made in Unity's editor (DefaultControls) starts on
		public bool isOn
		{
			get { return on; }
			set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
		}
	}

	public class Slider : Selectable
	{
		float v;
		public virtual float value { get { return v; } set { v = Mathf.Clamp01(value); } }
	}

	public class InputField : Selectable
	{
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		// the text shows in the text component: the child "Text" of Unity's default InputField
		string _text = "";
		public string text { get { return _text; } set { _text = value ?? ""; var shown = transform.Find("Text")?.GetComponent<Text>(); if (shown != null) shown.text = _text; } }
		public bool isFocused { get { return false; } }
	}
}
