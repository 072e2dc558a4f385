/*
 * Slides the stage strip sideways by one slot for each left or right button press, and stops it at
 * two fixed offsets. _Position keeps the strip's offset and is copied onto its Position after each
 * move.
 */
using Godot;

public partial class NextStage : Control
{
	
	[Export] private Control nextStage = null;
	[Export] private Button StageSelectLeft = null;
	[Export] private Button StageSelectRight = null;
	
	/// <summary>
	/// Step size. The ends are checked for equality, so they must lie whole steps apart: from 147,
	/// right presses give -1, -149, -297 and then -445, where the strip stops.
	/// </summary>
	private Vector2 MenuMove = new Vector2(148, 0);
	private Vector2 _Position = new Vector2(147, 0);
	
	private Vector2 LeftEnd = new Vector2(147, 0);
	private Vector2 RightEnd = new Vector2(-445, 0);
	
	public override void _Ready()
	{
		if (nextStage == null)
		{
			GD.PrintErr("NextStage is not assigned! Using GetNode instead.");
			nextStage = GetNode<Control>("Control/NextStage");
		}
		
		StageSelectLeft.Connect(Button.SignalName.Pressed, Callable.From(OnStageSelectLeftPressed));
		StageSelectRight.Connect(Button.SignalName.Pressed, Callable.From(OnStageSelectRightPressed));
	}
	
	private void OnStageSelectLeftPressed()
	{
		if(!_Position.IsEqualApprox(LeftEnd))
		{
			_Position += MenuMove;
			nextStage.Position = _Position;
			GD.Print("NextStage", _Position);
		}
	}
	
	private void OnStageSelectRightPressed()
	{
		if(!_Position.IsEqualApprox(RightEnd))
		{
			_Position -= MenuMove;
			nextStage.Position = _Position;
			GD.Print("NextStage", _Position);
		}
	}
	
}
