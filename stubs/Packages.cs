// Stands in for the Unity engine's scene loading, its UI package and TextMeshPro.
namespace UnityEngine.SceneManagement {
    public struct Scene {
        public int buildIndex;
    }

    public static class SceneManager {
        public static void LoadScene(int sceneBuildIndex) => Engine.load = sceneBuildIndex;
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.scene };
    }
}

namespace UnityEngine.UI {
    public class Button : Behaviour {
        public bool interactable = true;
    }
}

namespace TMPro {
    public class TextMeshProUGUI : UnityEngine.Behaviour {
        public string text = "";
    }
}
