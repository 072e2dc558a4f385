using System.IO;
using Godot;
using Xunit;

namespace LightDuty.Tests;

public class MenuTests : GameTest
{
	[Fact]
	public void MainMenuMakesTheScoreFileAndOpensStageSelectSettingsAndExit()
	{
		Game.Open("res://Scenes/MainMenu.tscn");
		// Opening the main menu creates the score file with one zeroed row for each of stages 0 to
		// 4.
		Assert.Equal("0,0,0\n1,0,0\n2,0,0\n3,0,0\n4,0,0\n", File.ReadAllText(SavedPoints));

		Game.Press("Options");
		Assert.Equal("res://Scenes/Settings.tscn", Game.Scene.SceneFilePath);
		Game.Open("res://Scenes/MainMenu.tscn");
		Game.Press("StageSelect");
		Assert.Equal("res://Scenes/StageSelect.tscn", Game.Scene.SceneFilePath);
		Game.Open("res://Scenes/MainMenu.tscn");
		Game.Press("Exit");
		Assert.True(Game.Tree.QuitRequested);
	}

	[Fact]
	public void StageSelectShowsSavedStarsLocksAndOpensLevels()
	{
		// The third column is the star count. Stage 3 has stars but stays locked because stage 2
		// has none, while stage 4 is open because stage 3 has stars.
		File.WriteAllText(SavedPoints, "0,3,3\n1,5,2\n2,0,0\n3,4,1\n4,0,0\n");
		Game.Open("res://Scenes/StageSelect.tscn");

		Assert.True(Shown("Control2/SelectedStage/Stage0/Star3") && Shown("Control/NextStage/Button0/Star3"));
		Assert.True(Shown("Control2/SelectedStage/Stage1/Star2") && Shown("Control/NextStage/Button1/Star2"));
		Assert.False(Shown("Control2/SelectedStage/Stage1/Star3"));
		// Stage 0's buttons stay disabled even with three stars.
		Assert.True(Game.Get<Button>("Control2/SelectedStage/Stage0").Disabled && Game.Get<Button>("Control/NextStage/Button0").Disabled);
		Assert.False(Shown("Control2/SelectedStage/Stage2/Lock") || Game.Get<Button>("Control2/SelectedStage/Stage2").Disabled);
		Assert.True(Shown("Control2/SelectedStage/Stage3/Lock") && Shown("Control/NextStage/Button3/Lock"));
		Assert.True(Game.Get<Button>("Control2/SelectedStage/Stage3").Disabled && Game.Get<Button>("Control/NextStage/Button3").Disabled);
		Assert.False(Shown("Control2/SelectedStage/Stage4/Lock"));

		for (int stage = 1; stage <= 4; stage++)
		{
			Game.Open("res://Scenes/StageSelect.tscn");
			Game.Press($"Control2/SelectedStage/Stage{stage}");
			// Pressing the locked stage 3 leaves the scene unchanged; every other stage opens its
			// own level scene.
			Assert.Equal(stage == 3 ? "res://Scenes/StageSelect.tscn" : $"res://Scenes/Level{stage}.tscn", Game.Scene.SceneFilePath);
		}
		Game.Open("res://Scenes/StageSelect.tscn");
		Game.Press("Back");
		Assert.Equal("res://Scenes/MainMenu.tscn", Game.Scene.SceneFilePath);
	}

	[Fact]
	public void StageSelectBeforeAnyScoreFileShowsNoStarsAndLocksAllButStageOne()
	{
		Game.Open("res://Scenes/StageSelect.tscn");
		for (int stage = 0; stage <= 4; stage++)
		{
			Assert.False(Shown($"Control2/SelectedStage/Stage{stage}/Star1") || Shown($"Control/NextStage/Button{stage}/Star1"));
			// Without a score file only stage 1 is unlocked; stage 0 shows a lock too.
			Assert.Equal(stage != 1, Shown($"Control2/SelectedStage/Stage{stage}/Lock"));
		}
	}

	[Fact]
	public void CarouselArrowsMoveOneStageAtATimeAndStopAtEitherEnd()
	{
		Game.Open("res://Scenes/StageSelect.tscn");
		Game.Press("Control/StageSelectRight");
		Game.Press("Control2/StageSelectRight");
		Assert.Equal(new Vector2(-1, 0), Game.Get<Control>("Control/NextStage").Position);
		Assert.Equal(new Vector2(-201, 0), Game.Get<Control>("Control2/SelectedStage").Position);
		// Six right presses in all exceed the five stages, so the final positions prove the
		// carousels stop at the right end.
		for (int i = 0; i < 5; i++)
		{
			Game.Press("Control/StageSelectRight");
			Game.Press("Control2/StageSelectRight");
		}
		Assert.Equal(new Vector2(-445, 0), Game.Get<Control>("Control/NextStage").Position);
		Assert.Equal(new Vector2(-810, 0), Game.Get<Control>("Control2/SelectedStage").Position);
		// Six left presses undo every right move and more, checking the stop at the left end.
		for (int i = 0; i < 6; i++)
		{
			Game.Press("Control/StageSelectLeft");
			Game.Press("Control2/StageSelectLeft");
		}
		Assert.Equal(new Vector2(147, 0), Game.Get<Control>("Control/NextStage").Position);
		Assert.Equal(new Vector2(2, 0), Game.Get<Control>("Control2/SelectedStage").Position);
	}

	[Fact]
	public void SettingsSetLanguageAndVolumeSaveThemAndRestoreThem()
	{
		Game.Open("res://Scenes/Settings.tscn");
		Game.Press("Finnish");
		Game.Get<Range>("VolumeSlider").Value = -30;
		Assert.Equal("fi", TranslationServer.GetLocale());
		Assert.True(Shown("FIIndicator") && !Shown("ENIndicator") && Shown("VolumeMid") && !Shown("VolumeMax"));
		Assert.Equal(-30, AudioServer.MasterVolumeDb);

		Game.Press("Exit");
		Assert.Equal("res://Scenes/MainMenu.tscn", Game.Scene.SceneFilePath);
		// Locale and volume are reset here so the checks after reopening Options prove the saved
		// settings are restored, not left over.
		TranslationServer.SetLocale("en");
		AudioServer.MasterVolumeDb = 0;
		Game.Press("Options");
		Assert.Equal("fi", TranslationServer.GetLocale());
		Assert.Equal(-30, Game.Get<Range>("VolumeSlider").Value);
		Assert.Equal(-30, AudioServer.MasterVolumeDb);
		Assert.True(Shown("FIIndicator") && Shown("VolumeMid"));
		Game.Press("English");
		Assert.True(Shown("ENIndicator") && !Shown("FIIndicator"));
	}

	/// <summary>
	/// At -60 the icon is VolumeOff; -59 is still muted but shows VolumeMin. VolumeMax starts above
	/// -20.
	/// </summary>
	[Theory]
	[InlineData(-60, true, "VolumeOff")]
	[InlineData(-59, true, "VolumeMin")]
	[InlineData(-40, false, "VolumeMin")]
	[InlineData(-20, false, "VolumeMid")]
	[InlineData(-19.5, false, "VolumeMax")]
	public void VolumeMutesAtMinus59AndShowsTheIconOfItsBand(double volumeDb, bool muted, string icon)
	{
		Game.Open("res://Scenes/Settings.tscn");
		Game.Get<Range>("VolumeSlider").Value = volumeDb;
		Assert.Equal(muted, AudioServer.MasterMute);
		foreach (string name in new[] { "VolumeOff", "VolumeMin", "VolumeMid", "VolumeMax" })
			Assert.Equal(name == icon, Shown(name));
	}

	[Fact]
	public void AudioSliderStartsAtTheMasterVolumeAndSetsIt()
	{
		AudioServer.MasterVolumeDb = -12;
		Game.Open("res://Scenes/Settings.tscn");
		Assert.Equal(-12, Game.Get<Range>("VolumeSlider").Value);
		Game.Get<Range>("VolumeSlider").Value = -59.5;
		Assert.Equal(-59.5f, AudioServer.MasterVolumeDb);
	}

	[Fact]
	public void ScoresKeepTheBestStarsAndAnExistingFile()
	{
		File.WriteAllText(SavedPoints, "0,0,0\n1,6,3\n2,0,0\n3,0,0\n4,0,0\n");
		// CreateFile must keep an existing file, or stage 1's three stars would be lost.
		new Scores().CreateFile();
		// A lower star count keeps the saved best and a higher one replaces it. Each step uses a
		// fresh instance, so the result goes through the file.
		new Scores().AddScore(1, 4, 1);
		new Scores().AddScore(2, 5, 2);
		var scores = new Scores();
		scores.LoadScore();
		Assert.Equal("3", scores.GetStars(1));
		Assert.Equal("2", scores.GetStars(2));
	}
}
