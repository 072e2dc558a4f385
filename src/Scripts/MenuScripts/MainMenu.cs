using Godot;

namespace LightDuty
{
    public partial class MainMenu : Control
    {
        [Export] private Button StageSelect = null;
        [Export] private Button Options = null;
        [Export] private Button Exit = null;

        private Scores _S = new Scores();
        private SceneTree _mainMenuSceneTree = null;

        public override void _Ready()
        {
            _mainMenuSceneTree = GetTree();

            if (_mainMenuSceneTree == null)
            {
                GD.PrintErr("SceneTree not found");
            }

            _S.CreateFile();

            StageSelect.Pressed += OnStageSelectPressed;
            Exit.Pressed += OnExitPressed;
            Options.Pressed += OnOptionsPressed;
        }

        private void OnStageSelectPressed()
        {
            _mainMenuSceneTree.ChangeSceneToFile("res://Scenes/StageSelect.tscn");
        }

        private void OnExitPressed()
        {
            _mainMenuSceneTree.Quit();
        }

        private void OnOptionsPressed()
        {
            _mainMenuSceneTree.ChangeSceneToFile("res://Scenes/Settings.tscn");
        }
    }
}
