/*
 * End-of-level overlay: when it enters the tree it pauses the scene tree, hides every result image
 * and connects its two buttons. Each frame it shows the score from the node at /root/Node2D
 * against that node's total. GameEndVisual, when called, picks a failure view or a
 * one-to-three-star success view from the score ratio. Both buttons change scene and then unpause.
 */
using Godot;

namespace LightDuty;

public partial class GameEndMenu : CanvasLayer{
	[Export]
	Label _points = null;
	[Export]
	Button EndReset = null;
	[Export]
	Button EndQuit = null;
	[Export]
	string SceneName = null;
	
	[Export]
	TextureRect Success;
	[Export]
	TextureRect Failure;
	[Export]
	TextureRect Star0;
	[Export]
	TextureRect Star1;
	[Export]
	TextureRect Star2;
	[Export]
	TextureRect Star3;
	
	
	public int Stars = 0;
	private SceneTree _sceneTree = null;
	/// <summary>
	/// This instance is replaced in _Ready by the node at /root/Node2D.
	/// </summary>
	private LightManager _LM = new LightManager();
	public override void _Ready(){
		_LM = GetNode<LightManager>("/root/Node2D");
		_sceneTree = GetTree();
		_sceneTree.Paused = true;
		Success.Visible = false;
		Failure.Visible = false;
		Star0.Visible = false;
		Star1.Visible = false;
		Star2.Visible = false;
		Star3.Visible = false;
		EndReset.Connect(BaseButton.SignalName.Pressed, new Callable(this, nameof(OnEndResetPressed)));
		EndQuit.Connect(BaseButton.SignalName.Pressed, new Callable(this, nameof(OnEndQuitPressed)));
	}
	public override void _Process(double delta){
		_points.Text = $"{_LM.Score}/{_LM.CAmount}";
	}
	public void GameEndVisual(){
		// Bands of CAmount are half, two thirds, five sixths and all; Stars stays 0 on failure.
		// With CAmount 6 and Score 5, five sixths is 5.0000004, so the result is 2 stars. A score
		// above CAmount reaches the error branch.
		if(_LM.Score<=0.5*_LM.CAmount){//Failure
			Failure.Visible = true;
			Star0.Visible = true;
		}else if(_LM.Score>0.5*_LM.CAmount && _LM.Score<=0.6666667*_LM.CAmount){//Success
			Success.Visible = true;
			Star1.Visible = true;
			Stars = 1;
		}else if(_LM.Score>0.6666667*_LM.CAmount && _LM.Score <=0.8333334*_LM.CAmount){//Success
			Success.Visible = true;
			Star2.Visible = true;
			Stars = 2;
		}else if(_LM.Score>0.8333334*_LM.CAmount && _LM.Score <= _LM.CAmount){//Success
			Success.Visible = true;
			Star3.Visible = true;
			Stars = 3;
		}else{
			GD.PrintErr("GameEndMenu.GameEndVisual goes dafuq");
		}
	}
	private void OnEndResetPressed(){
		GD.Print("blyat");
		_sceneTree.ChangeSceneToFile("res://Scenes/"+SceneName+".tscn");
		_sceneTree.Paused = false;
	}
	private void OnEndQuitPressed(){
		_sceneTree.ChangeSceneToFile("res://Scenes/StageSelect.tscn");
		_sceneTree.Paused = false;
	}
}
