/*
 * Applies saved graphics preferences to a post-processing volume once, when the object starts. Six
 * effects each have a PlayerPrefs key read as an integer, and the matching effect in the volume's
 * profile is switched on only when the stored value is 1. Preferences changed after Start take
 * effect only on the next Start.
 */
using UnityEngine.Rendering.PostProcessing;
using UnityEngine;

public class PostProcessingManager : MonoBehaviour {

    
    /// <summary>
    /// Keys under which each effect's on/off flag is stored in PlayerPrefs.
    /// </summary>
    public const string SETTINGS_CHROMATIC_ABERRATION = "settings_chromatic_aberration";
        public const string SETTINGS_BLOOM = "settings_bloom";
        public const string SETTINGS_GRAIN = "settings_grain";
        public const string SETTINGS_VIGNETTE = "settings_vignette";
        public const string SETTINGS_COLOR_GRADING = "settings_color_grading";
        public const string SETTINGS_AMBIENT_OCCLUSION = "settings_ambient_occlusion";
        
        public PostProcessVolume PPV;

        int settingsChromaticAberration;
        int settingsBloom;
        int settingsGrain;
        int settingsVignette;
        int settingsColorGrading;
        int settingsAmbientOcclusion;
    // Start is called before the first frame update
    void Start() {
        // Missing keys fall back to defaults: bloom, vignette and color grading on; chromatic
        // aberration, grain and ambient occlusion off.
        settingsChromaticAberration = PlayerPrefs.GetInt(SETTINGS_CHROMATIC_ABERRATION, 0);
            settingsBloom = PlayerPrefs.GetInt(SETTINGS_BLOOM, 1);
            settingsGrain = PlayerPrefs.GetInt(SETTINGS_GRAIN, 0);
            settingsVignette = PlayerPrefs.GetInt(SETTINGS_VIGNETTE, 1);
            settingsColorGrading = PlayerPrefs.GetInt(SETTINGS_COLOR_GRADING, 1);
            settingsAmbientOcclusion = PlayerPrefs.GetInt(SETTINGS_AMBIENT_OCCLUSION, 0);

        PostProcessProfile profile = PPV.GetComponent<PostProcessVolume>().profile;

        // Only exactly 1 enables an effect, so a stored 2 or -1 disables it.
        profile.GetSetting<ChromaticAberration>().active = settingsChromaticAberration == 1;
            profile.GetSetting<Bloom>().active = settingsBloom == 1;
            profile.GetSetting<Grain>().active = settingsGrain == 1;
            profile.GetSetting<Vignette>().active = settingsVignette == 1;
            profile.GetSetting<ColorGrading>().active = settingsColorGrading == 1;
            profile.GetSetting<AmbientOcclusion>().active = settingsAmbientOcclusion == 1;
    }

    // Update is called once per frame
    void Update() {
        
    }
}
