/*
 * Wires four pause-menu buttons. Continue toggles the PauseMenu child and resumes, while Reset,
 * Options and Quit each load a scene file. Each handler clears SceneTree.Paused, because the pause
 * flag belongs to the tree and would otherwise carry over into the newly loaded scene.
 */
using Godot;

public partial class PauseMenu : CanvasLayer
{
	
	[Export] private Button Continue = null;
	[Export] private Button Reset = null;
	[Export] private Button Options = null;
	[Export] private Button Quit = null;

	[Export] private string SceneName = null;
	
	private Control _pauseMenu = null;
	private SceneTree _sceneTree = null;
	
	public override void _Ready()
	{
		_sceneTree = GetTree();
		_pauseMenu = GetNode<Control>("PauseMenu");
		
		Continue.Connect(Button.SignalName.Pressed, Callable.From(OnContinuePressed));
		Reset.Connect(Button.SignalName.Pressed, Callable.From(OnResetPressed));
		Options.Connect(Button.SignalName.Pressed, Callable.From(OnOptionsPressed));
		Quit.Connect(Button.SignalName.Pressed, Callable.From(OnQuitPressed));
	}
	
	private void OnContinuePressed()
	{
		_pauseMenu.Visible = !_pauseMenu.Visible;
		_sceneTree.Paused = false;
	}
	
	private void OnResetPressed()
	{
		_sceneTree.ChangeSceneToFile("res://Scenes/" + SceneName + ".tscn");
		_sceneTree.Paused = false;
	}
	
	private void OnOptionsPressed()
	{
		_sceneTree.ChangeSceneToFile("res://Scenes/Settings.tscn");
		_sceneTree.Paused = false;
	}
	
	private void OnQuitPressed()
	{
		_sceneTree.ChangeSceneToFile("res://Scenes/StageSelect.tscn");
		_sceneTree.Paused = false;
	}
}
