using System.Linq;
using Godot;
using LightDuty.Stubs;
using Xunit;

namespace LightDuty.Tests;

public class VehicleTests : GameTest
{
	/// <summary>
	/// Collects only ambulances that are direct children of the scene, so the count reflects
	/// spawned ones at that level.
	/// </summary>
	private Ambulance[] Ambulances() => Game.Scene.GetChildren().OfType<Ambulance>().ToArray();

	private Area2D CarArea => Game.Get<Car>("Car0").GetNode<Area2D>("Area2D");

	[Fact]
	public void LevelThreeSendsAnAmbulanceWithItsLastChildAndItsSirenUntilItLeaves()
	{
		Start("Level3");
		// Nothing after 24 seconds and exactly one after 27, so the first ambulance spawns in that
		// window.
		Game.Run(24);
		Assert.Empty(Ambulances());
		Game.Run(3);
		Ambulance ambulance = Assert.Single(Ambulances());
		Siren siren = Game.Get<Siren>("SirenLight");
		Assert.True(siren.Visible && siren.AmbulanceOn && Manager.Siren.Playing);
		// The light blinks every half second while the siren sound plays.
		Game.Run(0.5);
		Assert.False(siren.Visible);
		Game.Run(0.5);
		Assert.True(siren.Visible);

		// Entering the car's area halts the ambulance, and leaving it lets it move again.
		Game.Contact(ambulance, CarArea);
		Assert.False(ambulance.Moving);
		Game.Contact(ambulance, CarArea, entered: false);
		Assert.True(ambulance.Moving);

		Game.Contact(ambulance, Area("PlayZone"));
		Game.Contact(ambulance, Area("PlayZone"), entered: false);
		// Leaving the play zone turns the light off at once, while the sound fades below -30 dB
		// within 1 s and stops by 2 s.
		Assert.False(siren.Visible || siren.AmbulanceOn);
		Game.Run(1);
		Assert.True(Manager.Siren.Playing && Manager.Siren.VolumeDb < -30);
		Game.Run(1);
		Assert.False(Manager.Siren.Playing);
		Assert.Null(ambulance.GetTree());
	}

	[Fact]
	public void LevelFourSendsAmbulancesAfterChildren5And15AndTramsAfter10And20()
	{
		Start("Level4");
		Game.Run(9);
		Assert.Empty(Ambulances());
		Game.Run(3);
		Assert.Single(Ambulances());
		Game.Run(12);
		// The tram appears between 24 and 27 seconds and is the one the manager tracks.
		Assert.Null(Game.Scene.GetNode<Tram>("Tram"));
		Game.Run(3);
		Tram tram = Game.Get<Tram>("Tram");
		Assert.Same(tram, Manager._tram);

		Game.Contact(tram, Area("TramStop"));
		// The stop holds the tram about 2 seconds: still halted at 1.95, moving one frame later.
		Game.Run(1.95);
		Assert.False(tram.Moving);
		Game.Run(GameHost.Frame);
		Assert.True(tram.Moving);
		Game.Contact(tram, CarArea);
		Assert.False(tram.Moving);
		Game.Contact(tram, CarArea, entered: false);
		Assert.True(tram.Moving);
		Game.Contact(Game.Get<Car>("Car0"), tram.GetNode<Area2D>("Area2D"));
		Assert.False(Game.Get<Car>("Car0").Moving);

		Game.Contact(tram, Area("PlayZone"), entered: false);
		// One frame after leaving the play zone, the manager's reference is cleared and the tram
		// is out of the tree.
		Game.Run(GameHost.Frame);
		Assert.Null(Manager._tram);
		Assert.Null(tram.GetTree());
		Game.Run(15);
		Assert.Equal(2, Ambulances().Length);
		Game.Run(15);
		Assert.NotNull(Game.Scene.GetNode<Tram>("Tram"));
	}
}
