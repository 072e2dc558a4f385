/*
 * Settings screen for language and master volume, saved as JSON in the user data folder. _Ready
 * first seeds the slider from the live Master bus level. The saved file, if present, then
 * overrides the slider, volume and locale. ValueChanged is hooked only after loading, so setting
 * the slider during load triggers no save. Every language press or slider change rewrites both the
 * volume and the locale together.
 */
using System;
using Godot;

namespace LightDuty
{
    public partial class Settings : Godot.Control
    {
        [Export] private Button Finnish = null;
        [Export] private Button English = null;
        [Export] private Button Exit = null;
        [Export] public TextureRect FIIndicator;
        [Export] public TextureRect ENIndicator;

        [Export] public VSlider VolumeSlider;
        [Export] public TextureRect VolumeMax;
        [Export] public TextureRect VolumeMid;
        [Export] public TextureRect VolumeMin;
        [Export] public TextureRect VolumeOff;

        private const string BusName = "Master";
        private const string SavePath = "user://audio_settings.json";

        private SceneTree _sceneTree = null;

        public override void _Ready()
        {
            _sceneTree = GetTree();

            if (_sceneTree == null)
            {
                GD.PrintErr("SceneTree not found");
            }

            // LoadSettingsFromFile shows one of these only if a saved language code matches it.
            FIIndicator.Visible = false;
            ENIndicator.Visible = false;

            // This remains the icon when no settings file exists, because LoadSettingsFromFile
            // returns before reaching UpdateVolumeIcon.
            VolumeMax.Visible = true;
            VolumeMid.Visible = false;
            VolumeMin.Visible = false;
            VolumeOff.Visible = false;

            Finnish.Pressed += LanguageFinnish;
            English.Pressed += LanguageEnglish;
            Exit.Pressed += Back;

            float currentDb = AudioServer.GetBusVolumeDb(AudioServer.GetBusIndex(BusName));
            // Clamping keeps the value in the slider's range; for example, if MinValue were -60, a
            // bus at -80 dB would set the slider to -60.
            VolumeSlider.Value = Mathf.Clamp(currentDb, VolumeSlider.MinValue, VolumeSlider.MaxValue);
            LoadSettingsFromFile();
            VolumeSlider.ValueChanged += OnVolumeSliderChanged;
        }

        private void LanguageFinnish()
        {
            TranslationServer.SetLocale("fi");
            FIIndicator.Visible = true;
            ENIndicator.Visible = false;
            // The current slider value is passed along because the file is rewritten whole on each
            // save.
            SaveSettingsToFile((float)VolumeSlider.Value, "fi");
        }

        private void LanguageEnglish()
        {
            TranslationServer.SetLocale("en");
            FIIndicator.Visible = false;
            ENIndicator.Visible = true;
            SaveSettingsToFile((float)VolumeSlider.Value, "en");
        }

        private void Back()
        {
            _sceneTree.ChangeSceneToFile("res://Scenes/MainMenu.tscn");
        }

        private void OnVolumeSliderChanged(double value)
        {
            int busIndex = AudioServer.GetBusIndex(BusName);
            if (busIndex == -1)
            {
                GD.PrintErr($"Audio bus '{BusName}' not found!");
                return;
            }

            float volumeDb = (float)value;

            // At -59 dB or below, the bus is muted and its stored level left unchanged; for
            // example, -59.5 mutes, while -58 unmutes and applies -58.
            if (volumeDb <= -59)
            {
                AudioServer.SetBusMute(busIndex, true);
            }
            else
            {
                AudioServer.SetBusMute(busIndex, false);
                AudioServer.SetBusVolumeDb(busIndex, volumeDb);
            }
            // The raw slider value is saved even when muted, so that value is what gets reloaded.
            SaveSettingsToFile(volumeDb, TranslationServer.GetLocale());
            UpdateVolumeIcon(volumeDb);
        }

        private void SaveSettingsToFile(float volumeDb, string languageCode)
        {
            var data = new Godot.Collections.Dictionary
            {
                { "volume_db", volumeDb },
                { "language", languageCode }
            };

            // Write mode truncates the file, so only these two keys remain.
            using var file = FileAccess.Open(SavePath, FileAccess.ModeFlags.Write);
            file.StoreString(Json.Stringify(data));
        }

        private void LoadSettingsFromFile()
        {
            if (!FileAccess.FileExists(SavePath))
                return;

            using var file = FileAccess.Open(SavePath, FileAccess.ModeFlags.Read);
            var parsed = Json.ParseString(file.GetAsText());
            // Any result other than a JSON object, including a parse failure, is reported and the
            // rest of the file is ignored.
            if (parsed.VariantType != Variant.Type.Dictionary)
            {
                GD.PrintErr("Failed to parse settings JSON.");
                return;
            }

            var dict = (Godot.Collections.Dictionary)parsed;
            // If the key is missing, this 0 dB default selects the VolumeMax icon.
            float volumeDb = 0f;
            if (dict.ContainsKey("volume_db"))
            {
                volumeDb = (float)dict["volume_db"];
                VolumeSlider.Value = volumeDb;
                // The level is applied directly, without the mute threshold used in
                // OnVolumeSliderChanged.
                int busIndex = AudioServer.GetBusIndex(BusName);
                if (busIndex != -1)
                    AudioServer.SetBusVolumeDb(busIndex, volumeDb);
            }

            UpdateVolumeIcon(volumeDb);

            if (dict.ContainsKey("language"))
            {
                string languageCode = (string)dict["language"];
                TranslationServer.SetLocale(languageCode);
                // Any other locale code leaves both indicators hidden.
                FIIndicator.Visible = languageCode == "fi";
                ENIndicator.Visible = languageCode == "en";
            }
        }

        private void UpdateVolumeIcon(float volumeDb)
        {
            VolumeMax.Visible = false;
            VolumeMid.Visible = false;
            VolumeMin.Visible = false;
            VolumeOff.Visible = false;

            // Bands are Off at -60 and below, Min up to -40, Mid up to -20, and Max above -20; for
            // example, -45 shows Min and -20 shows Mid.
            if (volumeDb <= -60)
                VolumeOff.Visible = true;
            else if (volumeDb <= -40)
                VolumeMin.Visible = true;
            else if (volumeDb <= -20)
                VolumeMid.Visible = true;
            else
                VolumeMax.Visible = true;
        }
    }
}
