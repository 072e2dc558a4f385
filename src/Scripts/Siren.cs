/*
 * Shows the siren sprite and plays the Siren sound player of the LightManager at /root/Node2D.
 * FadeSiren hides the sprite and lowers that sound in steps, then stops it and restores the volume
 * read in _Ready.
 */
using Godot;

namespace LightDuty;

public partial class Siren : Node2D
{
	public bool AmbulanceOn = false;
	private LightManager _LM = null;
	private Timer _flashTimer;
	private Timer _fadeTimer;
	private float _volumeDb;
	// The fade lowers the sound FadeStepDb every 0.1 s: 20 steps, 80 dB, in two seconds.
	private const float FadeStepDb = 4f;

	public override void _Ready()
	{
		_LM = GetNode<LightManager>("/root/Node2D");
		_volumeDb = _LM.Siren.VolumeDb;
		Visible = false;
		_flashTimer = new Timer();
		_flashTimer.WaitTime = 0.5;
		_flashTimer.Timeout += Flash;
		AddChild(_flashTimer);
		_fadeTimer = new Timer();
		_fadeTimer.WaitTime = 0.1;
		_fadeTimer.Timeout += Fade;
		AddChild(_fadeTimer);
	}

	public void SirenLights()
	{
		Visible = true;
		// A fade that is still running would otherwise keep lowering the volume that is restored
		// below.
		_fadeTimer.Stop();
		_flashTimer.Start();
		_LM.Siren.VolumeDb = _volumeDb;
		_LM.Siren.Play();
	}

	private void Flash()
	{
		if (AmbulanceOn)
		{
			Visible = !Visible;
		}
	}

	public void FadeSiren()
	{
		_flashTimer.Stop();
		Visible = false;
		_fadeTimer.Start();
	}

	private void Fade()
	{
		_LM.Siren.VolumeDb -= FadeStepDb;
		if (_LM.Siren.VolumeDb <= _volumeDb - 20 * FadeStepDb)
		{
			_fadeTimer.Stop();
			_LM.Siren.Stop();
			_LM.Siren.VolumeDb = _volumeDb;
		}
	}
}
