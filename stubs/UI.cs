// Stand-in for UnityEngine.UI and UnityEngine.Events: widgets hold their values, Slider and
// Toggle raise onValueChanged when their value changes, Button raises onClick. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T>(T arg);

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() { foreach (UnityAction l in listeners.ToArray()) l(); }
	}

	public class UnityEvent<T>
	{
		readonly List<UnityAction<T>> listeners = new List<UnityAction<T>>();
		public void AddListener(UnityAction<T> call) => listeners.Add(call);
		public void Invoke(T arg) { foreach (UnityAction<T> l in listeners.ToArray()) l(arg); }
	}
}

namespace UnityEngine
{
	public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Button : Behaviour
	{
		[NonSerialized] public UnityEvent onClick = new UnityEvent();
	}

	public class GridLayoutGroup : Behaviour { }

	public class Slider : Behaviour
	{
		[NonSerialized] public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		/// <summary>
		/// Plain fields: changing a limit leaves the current value unclamped, whereas setting
		/// Unity's limits clamps the value again.
		/// </summary>
		public float minValue = 0f, maxValue = 1f;
		float current;

		public float value
		{
			get => current;
			set
			{
				float clamped = Mathf.Clamp(value, minValue, maxValue);
				if (clamped == current) return;
				current = clamped;
				onValueChanged.Invoke(current);
			}
		}
	}

	public class Toggle : Behaviour
	{
		[NonSerialized] public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		bool on = true;

		public bool isOn
		{
			get => on;
			set
			{
				if (value == on) return;
				on = value;
				onValueChanged.Invoke(on);
			}
		}
	}
}
