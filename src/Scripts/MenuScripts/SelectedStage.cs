/*
 * Moves the selected-stage strip 203 pixels for each left or right button press, and ignores
 * presses once it reaches either end offset. _Position keeps the strip's offset and is written to
 * the strip after each move.
 */
using Godot;

public partial class SelectedStage : Control
{
	
	[Export] private Control selectedStage = null;
	[Export] private Button StageSelectLeft = null;
	[Export] private Button StageSelectRight = null;
	
	/// <summary>
	/// The ends are compared for equality, so they must lie whole steps apart: from 2, right
	/// presses give -201, -404, -607 and then -810, where the strip stops.
	/// </summary>
	private Vector2 MenuMove = new Vector2(203, 0);
	private Vector2 _Position = new Vector2(2, 0);
	
	private Vector2 LeftEnd = new Vector2(2, 0);
	private Vector2 RightEnd = new Vector2(-810, 0);
	
	public override void _Ready()
	{
		if (selectedStage == null)
		{
			GD.PrintErr("SelectedStage is not assigned! Using GetNode instead.");
			// This path is used only when the exported reference is left empty.
			selectedStage = GetNode<Control>("Control2/SelectedStage");
		}
		
		StageSelectLeft.Connect(Button.SignalName.Pressed, Callable.From(OnStageSelectLeftPressed));
		StageSelectRight.Connect(Button.SignalName.Pressed, Callable.From(OnStageSelectRightPressed));
	}
	
	private void OnStageSelectLeftPressed()
	{
		if(!_Position.IsEqualApprox(LeftEnd))
		{
			_Position += MenuMove;
			selectedStage.Position = _Position;
			GD.Print("SelectedStage", _Position);
		}
	}
	
	private void OnStageSelectRightPressed()
	{
		if(!_Position.IsEqualApprox(RightEnd))
		{
			_Position -= MenuMove;
			selectedStage.Position = _Position;
			GD.Print("SelectedStage", _Position);
		}
	}
}
