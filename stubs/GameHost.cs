// Stand-in for the Godot engine's main loop and input around the game's scripts: user:// in a folder of the
// host's, the scene opened by path, frames stepped, the player's presses and clicks, and the contacts of physics.
using System;
using Godot;

namespace LightDuty.Stubs;

public sealed class GameHost
{
	public const double Frame = 0.05;
	public readonly SceneTree Tree;

	public GameHost(string userDir)
	{
		FileAccess.UserDir = userDir;
		AudioServer.MasterVolumeDb = 0;
		AudioServer.MasterMute = false;
		TranslationServer.SetLocale("en");
		Tree = new SceneTree();
	}

	public Node Scene => Tree.CurrentScene;

	public T Get<T>(string path) where T : class => Scene.GetNode<T>(path);

	public void Open(string scenePath)
	{
		Tree.ChangeSceneToFile(scenePath);
		Tree.Step(0);
	}

	/// <summary>Runs the frames of this many seconds.</summary>
	public void Run(double seconds)
	{
		for (int i = 0; i < Math.Round(seconds / Frame); i++)
			Tree.Step(Frame);
	}

	/// <summary>A click on a button; a disabled one takes none.</summary>
	public void Press(string buttonPath)
	{
		BaseButton button = Get<BaseButton>(buttonPath);
		if (!button.Disabled)
			button.EmitSignal(BaseButton.SignalName.Pressed);
		Tree.Step(0);
	}

	/// <summary>A mouse press on a traffic light's area.</summary>
	public void Click(string lightArea) =>
		Get<Area2D>(lightArea).EmitSignal("input_event", Tree.Root, new InputEventMouseButton { Pressed = true }, 0);

	/// <summary>The area of a child or vehicle entering (or leaving) another area, as physics reports it.</summary>
	public void Contact(Node body, Node area, bool entered = true) =>
		body.GetNode<Area2D>("Area2D").EmitSignal(entered ? "area_entered" : "area_exited", area);
}
