/*
 * Main menu screen: when ready it caches the scene tree, has a Scores object create its file, and
 * wires three exported buttons to load the stage-select scene, load the settings scene, or quit
 * the game.
 */
using Godot;

namespace LightDuty
{
    public partial class MainMenu : Control
    {
        [Export] private Button StageSelect = null;
        [Export] private Button Options = null;
        [Export] private Button Exit = null;

        private Scores _S = new Scores();
        private SceneTree _sceneTree = null;

        public override void _Ready()
        {
            _sceneTree = GetTree();

            if (_sceneTree == null)
            {
                GD.PrintErr("SceneTree not found");
            }

            // This runs each time the menu scene is entered, including every return from Settings,
            // which reloads MainMenu.tscn.
            _S.CreateFile();

            StageSelect.Pressed += OnStageSelectPressed;
            Exit.Pressed += OnExitPressed;
            Options.Pressed += OnOptionsPressed;
        }

        private void OnStageSelectPressed()
        {
            _sceneTree.ChangeSceneToFile("res://Scenes/StageSelect.tscn");
        }

        private void OnExitPressed()
        {
            _sceneTree.Quit();
        }

        private void OnOptionsPressed()
        {
            _sceneTree.ChangeSceneToFile("res://Scenes/Settings.tscn");
        }
    }
}
