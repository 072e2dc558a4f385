/*
 * Freezes the game on load and counts down; each timer timeout lowers the count, and at zero the
 * label hides, the pause button shows and play resumes.
 */
using Godot;

public partial class StartTimer : CanvasLayer
{
    [Export]
    private Label _countDown = null;
    [Export]
    private Timer _timer = null;
    [Export]
    private Button Pause = null;
    private SceneTree _sceneTree = null;
    private int _time = 3;

    public override void _Ready()
    {
        _sceneTree = GetTree();
        _sceneTree.Paused = true;
        Pause.Visible= false;
        // Replaces the exported label and timer with the children named CountDown and StartTimer.
        _countDown = GetNode<Label>("CountDown");
        _timer = GetNode<Timer>("StartTimer");
        _timer.Connect(Timer.SignalName.Timeout, new Callable(this, nameof(OnTimerTimeout)));
        _timer.Start(-1);
    }

    private void OnTimerTimeout()
    {
        if (_time >= 0) {
            // Starting at 3, ticks show 2, 1, 0; the third unpauses.
            _time -= 1;
            _countDown.Text = _time.ToString();
        }
        if (_time == 0) {
            _countDown.Visible = false;
            Pause.Visible = true;
            _sceneTree.Paused = false;
        }
    }
}
