/*
 * Runs a Godot stage-select menu. On `_Ready` it loads saved star counts, wires a back button and
 * five stage buttons to scene changes, and sets star and lock icons for stages 0 to 4. Each stage
 * has icons in two panels, one under Control2/SelectedStage and one on a button under
 * Control/NextStage, and both are set from the same star count. Stages 2 to 4 are locked and their
 * buttons disabled when the previous stage has zero stars; stage 1 is never locked here, while
 * stage 0 always ends locked and disabled. Pressing an enabled stage button replaces the current
 * scene with that stage's scene file, through the tree cached in `_Ready`.
 */
using Godot;

namespace LightDuty;

public partial class StageSelect : Node
{
	/// <summary>
	/// The exported buttons start as null and must be assigned in the inspector, because `_Ready`
	/// calls `Connect` on each of them with no null check.
	/// </summary>
	[Export]	private Button Back = null;
	[Export]	private Button Stage0 =null;
	[Export]	private Button Stage1 =null;
	[Export]	private Button Stage2 =null;
	[Export]	private Button Stage3 =null;
	[Export]	private Button Stage4 =null;
	/// <summary>
	/// These buttons are looked up by path in `_Ready`, not exported. They get no Pressed handler
	/// in this class; this class only sets their `Disabled` state, together with the matching
	/// exported `StageN` button.
	/// </summary>
	private Button Button0 =null;
	private Button Button1 =null;
	private Button Button2 =null;
	private Button Button3 =null;
	private Button Button4 =null;
	/// <summary>
	/// `_Ready` fills this from `LoadScore`, then reads it through `GetStars(index)`, which returns
	/// a string that is parsed as an integer star count.
	/// </summary>
	private Scores _S = new Scores();
	/// <summary>
	/// This is cached in `_Ready` so the press handlers can change scene, so a handler that ran
	/// before `_Ready` would find it null.
	/// </summary>
	private SceneTree _sceneTree = null;

	/// <summary>
	/// Each stage has four star images and a lock image per panel. `_Ready` never changes `Star0`,
	/// so it keeps whatever visibility the scene gives it; `Star1` to `Star3` are hidden and at
	/// most one is then shown.
	/// </summary>
	private TextureRect SelectedStage0Star0;
	private TextureRect SelectedStage0Star1;
	private TextureRect SelectedStage0Star2;
	private TextureRect SelectedStage0Star3;
	private TextureRect SelectedStage0Lock;
	/// <summary>
	/// These icons belong to the `NextStage` panel and mirror the `SelectedStage` icons for the
	/// same stage; every visibility change in `_Ready` is applied to both sets.
	/// </summary>
	private TextureRect NextStage0Star0;
	private TextureRect NextStage0Star1;
	private TextureRect NextStage0Star2;
	private TextureRect NextStage0Star3;
	private TextureRect NextStage0Lock;

	private TextureRect SelectedStage1Star0;
	private TextureRect SelectedStage1Star1;
	private TextureRect SelectedStage1Star2;
	private TextureRect SelectedStage1Star3;
	private TextureRect SelectedStage1Lock;
	private TextureRect NextStage1Star0;
	private TextureRect NextStage1Star1;
	private TextureRect NextStage1Star2;
	private TextureRect NextStage1Star3;
	private TextureRect NextStage1Lock;

	private TextureRect SelectedStage2Star0;
	private TextureRect SelectedStage2Star1;
	private TextureRect SelectedStage2Star2;
	private TextureRect SelectedStage2Star3;
	private TextureRect SelectedStage2Lock;
	private TextureRect NextStage2Star0;
	private TextureRect NextStage2Star1;
	private TextureRect NextStage2Star2;
	private TextureRect NextStage2Star3;
	private TextureRect NextStage2Lock;

	private TextureRect SelectedStage3Star0;
	private TextureRect SelectedStage3Star1;
	private TextureRect SelectedStage3Star2;
	private TextureRect SelectedStage3Star3;
	private TextureRect SelectedStage3Lock;
	private TextureRect NextStage3Star0;
	private TextureRect NextStage3Star1;
	private TextureRect NextStage3Star2;
	private TextureRect NextStage3Star3;
	private TextureRect NextStage3Lock;

	private TextureRect SelectedStage4Star0;
	private TextureRect SelectedStage4Star1;
	private TextureRect SelectedStage4Star2;
	private TextureRect SelectedStage4Star3;
	private TextureRect SelectedStage4Lock;
	private TextureRect NextStage4Star0;
	private TextureRect NextStage4Star1;
	private TextureRect NextStage4Star2;
	private TextureRect NextStage4Star3;
	private TextureRect NextStage4Lock;

	// Called when the node enters the scene tree for the first time.
	public override void _Ready()
	{
		// The tree is stored before anything else so the handlers connected just below always have
		// it by the time a button can be pressed.
		_sceneTree = GetTree();
		
		// Scores must be loaded before the first `GetStars` call below, or the star and lock
		// checks would read whatever `Scores` holds before loading.
		_S.LoadScore();
		
		//Signals
		Back.Connect(BaseButton.SignalName.Pressed, new Callable(this, nameof(OnBackPressed)));
		// Each stage button maps to its own handler by method name through a `Callable`, so
		// renaming a handler without updating the matching `nameof` keeps the two in step at
		// compile time.
		Stage0.Connect(BaseButton.SignalName.Pressed, new Callable(this, nameof(OnStage0Pressed)));
		Stage1.Connect(BaseButton.SignalName.Pressed, new Callable(this, nameof(OnStage1Pressed)));
		Stage2.Connect(BaseButton.SignalName.Pressed, new Callable(this, nameof(OnStage2Pressed)));
		Stage3.Connect(BaseButton.SignalName.Pressed, new Callable(this, nameof(OnStage3Pressed)));
		Stage4.Connect(BaseButton.SignalName.Pressed, new Callable(this, nameof(OnStage4Pressed)));
		
		
		// These paths are relative to this node and must match the scene tree. Each button is also
		// the parent of that stage's `Next` star and lock icons fetched below.
		Button0  =  GetNode<Button>("Control/NextStage/Button0");
		Button1  =  GetNode<Button>("Control/NextStage/Button1");
		Button2  =  GetNode<Button>("Control/NextStage/Button2");
		Button3  =  GetNode<Button>("Control/NextStage/Button3");
		Button4  =  GetNode<Button>("Control/NextStage/Button4");
		
		SelectedStage0Star0 = GetNode<TextureRect>("Control2/SelectedStage/Stage0/Star0");
		SelectedStage0Star1 = GetNode<TextureRect>("Control2/SelectedStage/Stage0/Star1");
		SelectedStage0Star2 = GetNode<TextureRect>("Control2/SelectedStage/Stage0/Star2");
		SelectedStage0Star3 = GetNode<TextureRect>("Control2/SelectedStage/Stage0/Star3");
		SelectedStage0Lock = GetNode<TextureRect>("Control2/SelectedStage/Stage0/Lock");
		
		// Stage 0 starts with its lock shown. Unlike stages 1 to 4, nothing later hides it again.
		SelectedStage0Star1.Visible = false;
		SelectedStage0Star2.Visible = false;
		SelectedStage0Star3.Visible = false;
		SelectedStage0Lock.Visible = true;
		
		NextStage0Star0 = GetNode<TextureRect>("Control/NextStage/Button0/Star0");
		NextStage0Star1 = GetNode<TextureRect>("Control/NextStage/Button0/Star1");
		NextStage0Star2 = GetNode<TextureRect>("Control/NextStage/Button0/Star2");
		NextStage0Star3 = GetNode<TextureRect>("Control/NextStage/Button0/Star3");
		NextStage0Lock = GetNode<TextureRect>("Control/NextStage/Button0/Lock");
		
		NextStage0Star1.Visible = false;
		NextStage0Star2.Visible = false;
		NextStage0Star3.Visible = false;
		NextStage0Lock.Visible = true;
		
		// Only an exact count of 1, 2 or 3 shows a star image, and each count shows just its own
		// image. For example, "2" shows only `Star2` in both panels, while "0" or any other number
		// shows none of `Star1` to `Star3`. `int.Parse` throws a `FormatException` if the stored
		// string is not an integer.
		if (int.Parse(_S.GetStars(0)) == 1){
			SelectedStage0Star1.Visible = true;
			NextStage0Star1.Visible = true;
		};
		if (int.Parse(_S.GetStars(0)) == 2){
			SelectedStage0Star2.Visible = true;
			NextStage0Star2.Visible = true;
		};
		if (int.Parse(_S.GetStars(0)) == 3){
			SelectedStage0Star3.Visible = true;
			NextStage0Star3.Visible = true;
		};
		
		// These lines run regardless of the star count, so both the exported `Stage0` button and
		// `Button0` stay disabled, and a disabled Godot button does not emit Pressed. As a result,
		// `OnStage0Pressed` cannot fire from this menu as set up here.
		Stage0.Disabled = true;
		Button0.Disabled = true;
		
		
		SelectedStage1Star0 = GetNode<TextureRect>("Control2/SelectedStage/Stage1/Star0");
		SelectedStage1Star1 = GetNode<TextureRect>("Control2/SelectedStage/Stage1/Star1");
		SelectedStage1Star2 = GetNode<TextureRect>("Control2/SelectedStage/Stage1/Star2");
		SelectedStage1Star3 = GetNode<TextureRect>("Control2/SelectedStage/Stage1/Star3");
		SelectedStage1Lock = GetNode<TextureRect>("Control2/SelectedStage/Stage1/Lock");
		
		SelectedStage1Star1.Visible = false;
		SelectedStage1Star2.Visible = false;
		SelectedStage1Star3.Visible = false;
		// Stage 1's lock is hidden and no later check shows it, so stage 1 is always selectable
		// here.
		SelectedStage1Lock.Visible = false;
		
		NextStage1Star0 = GetNode<TextureRect>("Control/NextStage/Button1/Star0");
		NextStage1Star1 = GetNode<TextureRect>("Control/NextStage/Button1/Star1");
		NextStage1Star2 = GetNode<TextureRect>("Control/NextStage/Button1/Star2");
		NextStage1Star3 = GetNode<TextureRect>("Control/NextStage/Button1/Star3");
		NextStage1Lock = GetNode<TextureRect>("Control/NextStage/Button1/Lock");
		
		NextStage1Star1.Visible = false;
		NextStage1Star2.Visible = false;
		NextStage1Star3.Visible = false;
		NextStage1Lock.Visible = false;
		
		if (int.Parse(_S.GetStars(1)) == 1){
			SelectedStage1Star1.Visible = true;
			NextStage1Star1.Visible = true;
		};
		if (int.Parse(_S.GetStars(1)) == 2){
			SelectedStage1Star2.Visible = true;
			NextStage1Star2.Visible = true;
		};
		if (int.Parse(_S.GetStars(1)) == 3){
			SelectedStage1Star3.Visible = true;
			NextStage1Star3.Visible = true;
		};
		
		// Stages 2 to 4 repeat the same steps: fetch icons, hide stars and lock, show the star
		// image that matches the count, then apply the lock check against the previous stage.
		SelectedStage2Star0 = GetNode<TextureRect>("Control2/SelectedStage/Stage2/Star0");
		SelectedStage2Star1 = GetNode<TextureRect>("Control2/SelectedStage/Stage2/Star1");
		SelectedStage2Star2 = GetNode<TextureRect>("Control2/SelectedStage/Stage2/Star2");
		SelectedStage2Star3 = GetNode<TextureRect>("Control2/SelectedStage/Stage2/Star3");
		SelectedStage2Lock = GetNode<TextureRect>("Control2/SelectedStage/Stage2/Lock");
		
		SelectedStage2Star1.Visible = false;
		SelectedStage2Star2.Visible = false;
		SelectedStage2Star3.Visible = false;
		SelectedStage2Lock.Visible = false;
		
		NextStage2Star0 = GetNode<TextureRect>("Control/NextStage/Button2/Star0");
		NextStage2Star1 = GetNode<TextureRect>("Control/NextStage/Button2/Star1");
		NextStage2Star2 = GetNode<TextureRect>("Control/NextStage/Button2/Star2");
		NextStage2Star3 = GetNode<TextureRect>("Control/NextStage/Button2/Star3");
		NextStage2Lock = GetNode<TextureRect>("Control/NextStage/Button2/Lock");
		
		NextStage2Star1.Visible = false;
		NextStage2Star2.Visible = false;
		NextStage2Star3.Visible = false;
		NextStage2Lock.Visible = false;
		if (int.Parse(_S.GetStars(2)) == 1){
			SelectedStage2Star1.Visible = true;
			NextStage2Star1.Visible = true;
		};
		if (int.Parse(_S.GetStars(2)) == 2){
			SelectedStage2Star2.Visible = true;
			NextStage2Star2.Visible = true;
		};
		if (int.Parse(_S.GetStars(2)) == 3){
			SelectedStage2Star3.Visible = true;
			NextStage2Star3.Visible = true;
		};
		
		// A stage is unlocked only if the immediately previous stage has at least one star. For
		// example, if stage 1 reads "0", stage 2 shows its lock in both panels and both its
		// buttons are disabled, while any nonzero value for stage 1 leaves stage 2 open.
		if (int.Parse(_S.GetStars(1)) == 0){
			SelectedStage2Lock.Visible = true;
			Stage2.Disabled = true;
			NextStage2Lock.Visible = true;
			Button2.Disabled = true;
		};
		
		SelectedStage3Star0 = GetNode<TextureRect>("Control2/SelectedStage/Stage3/Star0");
		SelectedStage3Star1 = GetNode<TextureRect>("Control2/SelectedStage/Stage3/Star1");
		SelectedStage3Star2 = GetNode<TextureRect>("Control2/SelectedStage/Stage3/Star2");
		SelectedStage3Star3 = GetNode<TextureRect>("Control2/SelectedStage/Stage3/Star3");
		SelectedStage3Lock = GetNode<TextureRect>("Control2/SelectedStage/Stage3/Lock");
		
		SelectedStage3Star1.Visible = false;
		SelectedStage3Star2.Visible = false;
		SelectedStage3Star3.Visible = false;
		SelectedStage3Lock.Visible = false;
		
		NextStage3Star0 = GetNode<TextureRect>("Control/NextStage/Button3/Star0");
		NextStage3Star1 = GetNode<TextureRect>("Control/NextStage/Button3/Star1");
		NextStage3Star2 = GetNode<TextureRect>("Control/NextStage/Button3/Star2");
		NextStage3Star3 = GetNode<TextureRect>("Control/NextStage/Button3/Star3");
		NextStage3Lock = GetNode<TextureRect>("Control/NextStage/Button3/Lock");
		
		NextStage3Star1.Visible = false;
		NextStage3Star2.Visible = false;
		NextStage3Star3.Visible = false;
		NextStage3Lock.Visible = false;
		
		if (int.Parse(_S.GetStars(3)) == 1){
			SelectedStage3Star1.Visible = true;
			NextStage3Star1.Visible = true;
		};
		if (int.Parse(_S.GetStars(3)) == 2){
			SelectedStage3Star2.Visible = true;
			NextStage3Star2.Visible = true;
		};
		if (int.Parse(_S.GetStars(3)) == 3){
			SelectedStage3Star3.Visible = true;
			NextStage3Star3.Visible = true;
		};
		
		// This checks only stage 2's own count. Stage 3 therefore opens whenever stage 2 has a
		// nonzero count, even if stage 1 has zero stars.
		if (int.Parse(_S.GetStars(2)) == 0){
			SelectedStage3Lock.Visible = true;
			Stage3.Disabled = true;
			NextStage3Lock.Visible = true;
			Button3.Disabled = true;
		};
		
		SelectedStage4Star0 = GetNode<TextureRect>("Control2/SelectedStage/Stage4/Star0");
		SelectedStage4Star1 = GetNode<TextureRect>("Control2/SelectedStage/Stage4/Star1");
		SelectedStage4Star2 = GetNode<TextureRect>("Control2/SelectedStage/Stage4/Star2");
		SelectedStage4Star3 = GetNode<TextureRect>("Control2/SelectedStage/Stage4/Star3");
		SelectedStage4Lock = GetNode<TextureRect>("Control2/SelectedStage/Stage4/Lock");
		
		SelectedStage4Star1.Visible = false;
		SelectedStage4Star2.Visible = false;
		SelectedStage4Star3.Visible = false;
		SelectedStage4Lock.Visible = false;
		
		NextStage4Star0 = GetNode<TextureRect>("Control/NextStage/Button4/Star0");
		NextStage4Star1 = GetNode<TextureRect>("Control/NextStage/Button4/Star1");
		NextStage4Star2 = GetNode<TextureRect>("Control/NextStage/Button4/Star2");
		NextStage4Star3 = GetNode<TextureRect>("Control/NextStage/Button4/Star3");
		NextStage4Lock = GetNode<TextureRect>("Control/NextStage/Button4/Lock");
		
		NextStage4Star1.Visible = false;
		NextStage4Star2.Visible = false;
		NextStage4Star3.Visible = false;
		NextStage4Lock.Visible = false;
		
		if (int.Parse(_S.GetStars(4)) == 1){
			SelectedStage4Star1.Visible = true;
			NextStage4Star1.Visible = true;
		};
		if (int.Parse(_S.GetStars(4)) == 2){
			SelectedStage4Star2.Visible = true;
			NextStage4Star2.Visible = true;
		};
		if (int.Parse(_S.GetStars(4)) == 3){
			SelectedStage4Star3.Visible = true;
			NextStage4Star3.Visible = true;
		};
		
		// This is the last link in the chain. Stage 4 depends only on stage 3, and the star images
		// for stage 4 are set before its lock, so a locked stage can still show a star image if
		// its own count is nonzero.
		if (int.Parse(_S.GetStars(3)) == 0){
			SelectedStage4Lock.Visible = true;
			Stage4.Disabled = true;
			NextStage4Lock.Visible = true;
			Button4.Disabled = true;
		};
		
		
	}

	//Funciones de Señales
	private void OnBackPressed(){
		_sceneTree.ChangeSceneToFile("res://Scenes/MainMenu.tscn");
	}
	
	private void OnStage0Pressed(){
		// Stage 0 loads the tutorial scene instead of a numbered level; stages 1 to 4 map directly
		// to `Level1` through `Level4`.
		_sceneTree.ChangeSceneToFile("res://Scenes/Tutorial.tscn");
	}
	
	private void OnStage1Pressed(){
		// Each handler is reachable only while its button is enabled, so the lock checks in
		// `_Ready` decide which of these scene changes the player can trigger.
		_sceneTree.ChangeSceneToFile("res://Scenes/Level1.tscn");
	}
	
	private void OnStage2Pressed(){
		_sceneTree.ChangeSceneToFile("res://Scenes/Level2.tscn");
	}
	
	private void OnStage3Pressed(){
		_sceneTree.ChangeSceneToFile("res://Scenes/Level3.tscn");
	}
	
	private void OnStage4Pressed(){
		_sceneTree.ChangeSceneToFile("res://Scenes/Level4.tscn");
	}
	
}
