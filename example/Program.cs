// The start: does the engine's part on the stand-in of stubs/ and plays one round of stage 1 as a player
// would, printing what the screen shows. The results come from the game's scripts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Godot;
using LightDuty;
using LightDuty.Stubs;

// Plays one round of stage 1 through the host by pressing through the menus and waiting out the
// paused countdown. Each child is then met at light 0 with clicks and simulated contacts, except
// child 2, which is run into a car. Only Play steps frames, and it reports each child or car newly
// in the scene. The user folder is deleted and recreated first, so every run starts with it empty.
string userDir = Path.Combine(Path.GetTempPath(), "lightduty-example");
if (Directory.Exists(userDir))
	Directory.Delete(userDir, true);
Directory.CreateDirectory(userDir);
var game = new GameHost(userDir);
// Play checks every scene child each frame, and HashSet.Add returns false for nodes already
// printed, so each child or car is reported once.
var seen = new HashSet<Node>();

bool Shown(string path) => game.Get<CanvasItem>(path).Visible;

void ShowStageSelect()
{
	Console.WriteLine("== Stage select ==");
	for (int stage = 0; stage <= 4; stage++)
	{
		// FirstOrDefault gives the lowest-numbered visible star of 1 to 3, or 0 when none is
		// shown: Star1 hidden and Star2 shown gives 2.
		int stars = Enumerable.Range(1, 3).FirstOrDefault(star => Shown($"Control2/SelectedStage/Stage{stage}/Star{star}"));
		bool locked = Shown($"Control2/SelectedStage/Stage{stage}/Lock");
		bool disabled = game.Get<Button>($"Control2/SelectedStage/Stage{stage}").Disabled;
		Console.WriteLine($"  stage {stage}: {stars} stars{(locked ? ", locked" : "")}{(disabled ? ", button disabled" : "")}");
	}
}

// Runs the frames and says which children and cars the timers send.
void Play(double seconds)
{
	// The frame count is seconds divided by the frame length, rounded, so Play(GameHost.Frame)
	// runs exactly one frame.
	for (int frame = 0; frame < Math.Round(seconds / GameHost.Frame); frame++)
	{
		game.Run(GameHost.Frame);
		foreach (Node node in game.Scene.GetChildren().Where(node => (node is Child || node is Car) && seen.Add(node)))
		{
			if (node is Child child)
				Console.WriteLine($"  {child.Name} sent, going {child.Dir}");
			else if (node is Car car)
				Console.WriteLine($"  {car.Name} sent, going {car.Dir}, skin {Array.FindIndex(car.Skin, skin => skin.Visible)}");
		}
	}
}

game.Open("res://Scenes/MainMenu.tscn");
Console.WriteLine($"== Main menu == ({game.Scene.SceneFilePath})");
game.Press("StageSelect");
ShowStageSelect();

game.Press("Control2/SelectedStage/Stage1");
Console.WriteLine($"== Stage 1 == ({game.Scene.SceneFilePath})");
var manager = (LightManager)game.Scene;
Label countDown = game.Get<Label>("Start Timer/CountDown");
while (game.Tree.Paused)
{
	Console.WriteLine($"  countdown {countDown.Text}, paused");
	Play(1);
}
Console.WriteLine($"  countdown gone: {!countDown.Visible}, Pause button shown: {Shown("Pause")}, paused: {game.Tree.Paused}");

for (int number = 0; number < manager.CAmount; number++)
{
	// Relies on GetNode returning null until this child has been added to the scene.
	while (game.Scene.GetNode<Child>("Child" + number) == null)
		Play(GameHost.Frame);
	Child child = game.Get<Child>("Child" + number);
	Play(1);
	// Child 2 is left unguided: its contact with the first car's Area2D is simulated, and after a
	// second GetTree returning null shows the child was removed.
	if (number == 2)
	{
		Car car = game.Scene.GetChildren().OfType<Car>().First();
		game.Contact(child, car.GetNode<Area2D>("Area2D"));
		Console.WriteLine($"  {child.Name} is hit by {car.Name}: death animation");
		Play(1);
		Console.WriteLine($"  {child.Name} freed: {child.GetTree() == null}");
		continue;
	}
	bool vertical = child.Dir == "Up" || child.Dir == "Down";
	// Flips light 0 when its vertical green matches the child's axis, so the child arrives while
	// the green is on the other axis.
	if (Shown("GreenVertical0") == vertical)
	{
		game.Click("Valot0");
		Console.WriteLine($"  the player clicks light 0: {(Shown("GreenVertical0") ? "vertical" : "horizontal")} green");
	}
	game.Contact(child, game.Get<Area2D>("Valot0"));
	Console.WriteLine($"  {child.Name} reaches light 0: moving {child.Moving}, patience warning shown {child.PatienceWarning[0].Visible}");
	Play(1);
	game.Click("Valot0");
	Console.WriteLine($"  the player clicks light 0: {(Shown("GreenVertical0") ? "vertical" : "horizontal")} green");
	Play(manager.ChildGoTime);
	Console.WriteLine($"  {child.Name} after {manager.ChildGoTime} s: moving {child.Moving}");
	game.Contact(child, game.Get<Area2D>("PlayZone"), entered: false);
	Play(GameHost.Frame);
	Console.WriteLine($"  {child.Name} leaves the play zone: score {manager.Score}");
}

Console.WriteLine("== Game end menu ==");
string result = Shown("Game End Menu/EndMenu/Success") ? "Success" : Shown("Game End Menu/EndMenu/Failure") ? "Failure" : "none";
// First throws if none of Star0 to Star3 is visible.
int shownStars = Enumerable.Range(0, 4).First(star => Shown($"Game End Menu/EndMenu/Star{star}"));
Console.WriteLine($"  {game.Get<Label>("Game End Menu/EndMenu/_points").Text} {result}, {shownStars} stars; paused: {game.Tree.Paused}, Pause button shown: {Shown("Pause")}");
game.Press("Game End Menu/EndMenu/EndQuit");
ShowStageSelect();
