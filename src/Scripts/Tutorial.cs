/*
 * Pause shows a hint and pauses the scene tree, and the Continue button hides it, unpauses and
 * asks the LightManager for a kid. The Always process mode lets the layer run while the tree is
 * paused.
 */
using Godot;

namespace LightDuty;

public partial class Tutorial : CanvasLayer
{
	[Export] private Button Continue = null;
	[Export] private Control Hint = null;

	private SceneTree _sceneTree = null;
	private LightManager _LM = null;

	public override void _Ready()
	{
		_sceneTree = GetTree();
		_LM = GetNode<LightManager>("/root/Node2D");
		ProcessMode = ProcessModeEnum.Always;
		Hint.Visible = false;
		Continue.Connect(Button.SignalName.Pressed, Callable.From(OnContinuePressed));
	}

	public void Pause()
	{
		Hint.Visible = true;
		_sceneTree.Paused = true;
	}

	private void OnContinuePressed()
	{
		Hint.Visible = false;
		_sceneTree.Paused = false;
		_LM.MakeAKid();
	}
}
