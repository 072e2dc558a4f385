// Stand-in for the Godot engine's user interface nodes and input events (GodotSharp 4.4.1).
// Written from the calls of the scripts in src/; nothing is drawn, and the host presses the buttons.
using System;

namespace Godot
{
	public partial class Control : CanvasItem
	{
		public Vector2 Position { get; set; }
	}

	public partial class BaseButton : Control
	{
		public class SignalName
		{
			public static readonly StringName Pressed = "pressed";
		}

		public bool Disabled { get; set; }
		public event Action Pressed { add => On(SignalName.Pressed, value, true); remove => On(SignalName.Pressed, value, false); }
	}

	public partial class Button : BaseButton
	{
		public new class SignalName : BaseButton.SignalName { }
	}

	public partial class Label : Control
	{
		public string Text { get; set; } = "";
	}

	public partial class TextureRect : Control { }

	public partial class Range : Control
	{
		public delegate void ValueChangedEventHandler(double value);

		private double _value;

		public double MinValue { get; set; }
		public double MaxValue { get; set; } = 100;
		public event ValueChangedEventHandler ValueChanged { add => On("value_changed", value, true); remove => On("value_changed", value, false); }

		public double Value
		{
			get => _value;
			set
			{
				double clamped = Math.Clamp(value, MinValue, MaxValue);
				if (clamped == _value)
					return;
				_value = clamped;
				EmitSignal("value_changed", clamped);
			}
		}
	}

	public partial class VSlider : Range { }

	public partial class InputEvent : Resource { }

	public partial class InputEventMouseButton : InputEvent
	{
		public bool Pressed { get; set; }
	}
}
