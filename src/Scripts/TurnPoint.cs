/*
 * Area that draws a random integer from 0 to 10 inclusive once ready.
 */
using Godot;

public partial class TurnPoint : Area2D
{
	RandomNumberGenerator rng = new RandomNumberGenerator();
	public int _rngInt;


	public override void _Ready()
	{
		rng.Randomize();
		_rngInt = rng.RandiRange(0, 10);
    }

	public override void _Process(double delta)
	{

	}
}
