// Stand-in for the post-processing stack, which is not on these machines: a volume whose profile holds
// effect settings that are switched on or off. It renders nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }

    public class PostProcessProfile
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();
        public T GetSetting<T>() where T : PostProcessEffectSettings => settings.OfType<T>().FirstOrDefault();
    }

    public class PostProcessEffectSettings
    {
        public bool active = true;
    }

    public class ChromaticAberration : PostProcessEffectSettings { }
    public class Bloom : PostProcessEffectSettings { }
    public class Grain : PostProcessEffectSettings { }
    public class Vignette : PostProcessEffectSettings { }
    public class ColorGrading : PostProcessEffectSettings { }
    public class AmbientOcclusion : PostProcessEffectSettings { }
}
