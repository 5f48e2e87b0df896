// Stand-in for the Unity engine: the built-in components, UI, TextMeshPro, pointer events, scenes
// and timelines that the scripts use. Nothing is drawn: each keeps the state the scripts set.

namespace UnityEngine {
    public class Camera : Component {
        public float fieldOfView = 60;
    }

    public class Renderer : Component {
        public Material material;
    }

    public class Material : Object {
    }

    public class ParticleSystem : Component {
        public bool isPlaying { get; private set; }

        public void Play() {
            isPlaying = true;
        }
    }
}

namespace UnityEngine.UI {
    public class Slider : Component {
        public float value;
        public float maxValue;
    }

    public class RawImage : Component {
        public Color color = Color.white;
    }
}

namespace TMPro {
    using UnityEngine;

    public class TextMeshProUGUI : Component {
        public string text = "";
        public Color color = Color.white;
    }
}

namespace UnityEngine.EventSystems {
    public class PointerEventData {
    }

    public interface IPointerClickHandler {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        /// At the end of the frame every scene object goes and the host's builder for the name runs.
        public static void LoadScene(string sceneName) {
            Host.nextScene = sceneName;
        }
    }
}

namespace UnityEngine.Playables {
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Component {
        public PlayState state { get; private set; }

        public void Play() {
            state = PlayState.Playing;
        }
    }
}
