/*
 * Keeps the slider and the Master bus volume in step: the slider starts at the bus level, then
 * drives it.
 */
using Godot;

namespace LightDuty
{
    public partial class Audio : VSlider
    {
        [Export]
        public VSlider VolumeSlider;
        private const string BusName = "Master";

        public override void _Ready()
        {
            float initialVolumeDb = AudioServer.GetBusVolumeDb(AudioServer.GetBusIndex(BusName));
            // Clamping pins a bus level outside the slider range to the nearest end.
            VolumeSlider.Value = Mathf.Clamp(initialVolumeDb, VolumeSlider.MinValue, VolumeSlider.MaxValue);
            VolumeSlider.ValueChanged += OnVolumeSliderChanged;
        }

        private void OnVolumeSliderChanged(double value)
        {
            AudioServer.SetBusVolumeDb(AudioServer.GetBusIndex(BusName), (float)value);
        }
    }
}
