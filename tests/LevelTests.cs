using System.IO;
using System.Linq;
using Godot;
using LightDuty.Stubs;
using Xunit;

namespace LightDuty.Tests;

public class LevelTests : GameTest
{
	[Fact]
	public void LevelStartsPausedCountsDownThenResumesAndShowsPause()
	{
		Game.Open("res://Scenes/Level1.tscn");
		Assert.True(Game.Tree.Paused);
		Assert.False(Shown("Pause"));
		Game.Run(1);
		Assert.Equal("2", Game.Get<Label>("Start Timer/CountDown").Text);
		Assert.True(Game.Tree.Paused);
		Game.Run(2);
		Assert.False(Game.Tree.Paused || Shown("Start Timer/CountDown"));
		Assert.True(Shown("Pause"));
	}

	[Fact]
	public void LightFlipsOnClickAndIgnoresClicksUntilItsCooldownEnds()
	{
		Start("Level1");
		Game.Click("Valot0");
		Assert.True(Manager.Redlight[0] && Shown("GreenHorizontal0") && !Shown("GreenVertical0"));
		Game.Click("Valot0");
		Assert.True(Manager.Redlight[0]);
		Game.Run(1);
		Game.Click("Valot0");
		Assert.False(Manager.Redlight[0] || Shown("GreenHorizontal0"));
		Game.Click("Valot1");
		Game.Click("Valot2");
		Assert.True(Manager.Redlight[1] && Manager.Redlight[2]);
	}

	[Theory]
	[InlineData("Level1", false)]
	[InlineData("Level2", true)]
	[InlineData("Level4", true)]
	public void LevelsStartWithTheirGreenDirection(string level, bool horizontalGreen)
	{
		Game.Open($"res://Scenes/{level}.tscn");
		for (int light = 0; light < 3; light++)
		{
			Assert.Equal(horizontalGreen, Manager.Redlight[light]);
			Assert.Equal(horizontalGreen, Shown("GreenHorizontal" + light));
			Assert.Equal(!horizontalGreen, Shown("GreenVertical" + light));
		}
	}

	[Fact]
	public void ChildrenComeInTurnStopAtRedGoAfterTheLightTurnsAndScoreOnLeaving()
	{
		Start("Level1");
		Child first = Kid(0);
		Assert.Equal("Up", first.Dir);
		Game.Run(3);
		Assert.Equal("Right", Kid(1).Dir);

		Game.Click("Valot0");
		Game.Contact(first, Area("Valot0"));
		Assert.False(first.Moving);
		Assert.True(first.PatienceWarning[0].Visible);
		Game.Run(2);
		Assert.True(first.PatienceWarning[1].Visible && !first.PatienceWarning[0].Visible);
		Game.Click("Valot0");
		Assert.False(first.PatienceWarning[1].Visible);
		Game.Run(0.9);
		Assert.False(first.Moving);
		Game.Run(0.1);
		Assert.True(first.Moving);

		Game.Contact(first, Area("PlayZone"), entered: false);
		Game.Run(GameHost.Frame);
		Assert.Equal(1, Manager.Score);
		Assert.Null(first.GetTree());
	}

	[Fact]
	public void ChildWaitsOnBlockedSpawnsAndOtherChildrenTurnsLosesPatienceAndDiesWhenHit()
	{
		Start("Level1");
		Child first = Kid(0);
		Game.Contact(first, Area("ChildSpawnPoints/Spawn0"));
		Game.Run(6);
		Assert.Null(Game.Scene.GetNode<Child>("Child2"));
		Game.Contact(first, Area("ChildSpawnPoints/Spawn0"), entered: false);
		Game.Run(3);
		Child third = Kid(2);

		Game.Contact(third, first.GetNode<Area2D>("Area2D"));
		Assert.False(third.Moving);
		Game.Contact(third, first.GetNode<Area2D>("Area2D"), entered: false);
		Assert.True(third.Moving);
		Game.Contact(third, Area("TurnpointLR"));
		Assert.Contains(third.Dir, new[] { "Left", "Right" });

		Game.Click("Valot0");
		Game.Contact(first, Area("Valot0"));
		Game.Run(4.9);
		Assert.False(first.Moving);
		Game.Run(0.1);
		Assert.True(first.Moving);

		Game.Contact(third, Game.Get<Car>("Car0").GetNode<Area2D>("Area2D"));
		Game.Run(0.95);
		Assert.NotNull(third.GetTree());
		Game.Run(0.1);
		Assert.Null(third.GetTree());
		Assert.Equal(0, Manager.Score);
	}

	[Theory]
	[InlineData("Up", false, false)]
	[InlineData("Down", true, true)]
	[InlineData("Left", false, true)]
	[InlineData("Right", true, false)]
	public void ChildrenAndCarsStopOnlyAtALightThatIsRedForTheirDirection(string direction, bool horizontalGreen, bool stops)
	{
		Start("Level1");
		Child child = Kid(0);
		Car car = Game.Get<Car>("Car0");
		child.Dir = car.Dir = direction;
		Game.Run(GameHost.Frame);
		if (horizontalGreen)
			Game.Click("Valot1");
		Game.Contact(child, Area("Valot1"));
		Game.Contact(car, Area("Valot1"));
		Assert.Equal(stops, !child.Moving);
		Assert.Equal(stops, !car.Moving);
	}

	[Fact]
	public void CarsComeInTurnPassBlockedSpawnsStopAtRedWaitBehindCarsAndLeave()
	{
		Start("Level1");
		Car first = Game.Get<Car>("Car0");
		Assert.Equal("Down", first.Dir);
		Assert.Single(first.Skin, skin => skin.Visible);
		Game.Contact(first, Area("CarSpawnPoints/Spawn1"));
		Game.Run(2);
		Car second = Game.Get<Car>("Car1");
		Assert.Equal("Up", second.Dir);
		Assert.Single(second.Skin, skin => skin.Visible);

		Game.Click("Valot0");
		Game.Contact(first, Area("Valot0"));
		Assert.False(first.Moving);
		Game.Run(1);
		Game.Click("Valot0");
		Game.Run(0.9);
		Assert.False(first.Moving);
		Game.Run(0.1);
		Assert.True(first.Moving);

		Game.Contact(second, first.GetNode<Area2D>("Area2D"));
		Assert.False(second.Moving);
		Game.Contact(second, first.GetNode<Area2D>("Area2D"), entered: false);
		Assert.True(second.Moving);
		Game.Contact(first, Area("PlayZone"), entered: false);
		Game.Run(GameHost.Frame);
		Assert.Null(first.GetTree());
	}

	[Fact]
	public void PauseMenuPausesContinuesResetsOpensOptionsAndQuits()
	{
		Start("Level1");
		Game.Press("Pause");
		Assert.True(Shown("Pause Menu/PauseMenu") && Game.Tree.Paused);
		Game.Press("Pause Menu/PauseMenu/Continue");
		Assert.False(Shown("Pause Menu/PauseMenu") || Game.Tree.Paused);
		foreach (var (button, scene) in new[] { ("Reset", "Level1"), ("Options", "Settings"), ("Quit", "StageSelect") })
		{
			Start("Level1");
			Game.Press("Pause");
			Game.Press("Pause Menu/PauseMenu/" + button);
			Assert.Equal($"res://Scenes/{scene}.tscn", Game.Scene.SceneFilePath);
			Assert.Equal(button == "Reset", Game.Tree.Paused);
		}
	}

	[Theory]
	[InlineData(3, "Failure", 0)]
	[InlineData(4, "Success", 1)]
	[InlineData(5, "Success", 2)]
	[InlineData(6, "Success", 3)]
	public void GameEndsWhenEveryChildIsGoneWithStarsByShareSavedAndShown(int saved, string result, int stars)
	{
		Start("Level1");
		Game.Run(15);
		Node car = Game.Get<Car>("Car0").GetNode<Area2D>("Area2D");
		for (int i = 0; i < 6; i++)
			Game.Contact(Kid(i), i < saved ? Area("PlayZone") : car, entered: i >= saved);
		Game.Run(GameHost.Frame);

		Assert.True(Game.Tree.Paused && Shown("Game End Menu/EndMenu") && !Shown("Pause"));
		Assert.Equal($"{saved}/6", Game.Get<Label>("Game End Menu/EndMenu/_points").Text);
		Assert.True(Shown("Game End Menu/EndMenu/" + result));
		for (int star = 0; star <= 3; star++)
			Assert.Equal(star == stars, Shown("Game End Menu/EndMenu/Star" + star));
		Assert.Equal($"1,{saved},{stars}", File.ReadAllLines(SavedPoints)[1]);

		Game.Press(stars == 0 ? "Game End Menu/EndMenu/EndReset" : "Game End Menu/EndMenu/EndQuit");
		Assert.False(Game.Tree.Paused && stars > 0);
		if (stars == 0)
			Assert.Equal("res://Scenes/Level1.tscn", Game.Scene.SceneFilePath);
		else
			Assert.True(Shown($"Control2/SelectedStage/Stage1/Star{stars}") && !Shown("Control2/SelectedStage/Stage2/Lock"));
	}

	[Fact]
	public void TutorialPausesWithItsHintAtLightZeroAndContinueSendsTheNextChild()
	{
		Start("Tutorial");
		Game.Click("Valot0");
		Assert.False(Manager.Redlight[0]);
		Game.Run(4);
		Assert.Null(Game.Scene.GetNode<Child>("Child1"));

		Game.Contact(Kid(0), Area("Valot0"));
		Assert.True(Game.Tree.Paused && Shown("Tutorial/Hint"));
		Game.Press("Tutorial/Continue");
		Assert.False(Game.Tree.Paused || Shown("Tutorial/Hint"));
		Game.Contact(Kid(1), Area("TutorialPoints/1"));
		Assert.Equal("Right", Kid(1).Dir);
		Game.Contact(Kid(1), Area("Valot0"));
		Game.Press("Tutorial/Continue");
		Game.Contact(Kid(2), Area("Valot0"));
		Assert.False(Game.Tree.Paused);
	}
}
