// Stand-in for the Unity editor and player, not part of Unity's API: with it the example and the
// tests do their part, building scenes, stepping frames, giving input and reporting the contacts,
// hovers and visibility changes that physics, the mouse and the camera would.
using System;
using System.IO;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Where saved data stays between runs when no other folder is given.</summary>
        public static readonly string DefaultDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in");

        /// <summary>
        /// A fresh start: no objects or scenes, time 0 at scale 1, no input, three display modes,
        /// and saved data read again from dataPath at first use.
        /// </summary>
        public static void Reset(string dataPath = null)
        {
            Engine.Clear();
            Engine.scenes.Clear();
            Engine.activeScene = "";
            Engine.sceneToLoad = null;
            Application.loaded.Clear();
            Time.time = Time.deltaTime = Engine.fixedTime = 0f;
            Time.timeScale = 1f;
            Input.axes.Clear();
            Input.EndFrame();
            Cursor.visible = true;
            AudioListener.pause = false;
            Resolutions(new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 });
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
            QualitySettings.level = QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = -1;
            Application.persistentDataPath = dataPath ?? DefaultDataPath;
            Directory.CreateDirectory(Application.persistentDataPath);
            Random.generator = new System.Random(0);
        }

        /// <summary>The scene's objects, active or not.</summary>
        public static GameObject[] Objects => Engine.objects.Where(o => !o.prefab).ToArray();

        public static void Resolutions(params Resolution[] modes) => Screen.modes = modes;
        public static Resolution ScreenResolution => Screen.current;
        public static int QualityLevel => QualitySettings.level;

        /// <summary>Registers a scene for SceneManager.LoadScene.</summary>
        public static void Scene(string name, Action build) => Engine.scenes[name] = build;

        /// <summary>Builds a registered scene now; its scripts wake at the next step.</summary>
        public static void Load(string name) => Engine.LoadScene(name);

        /// <summary>Keeps an object and its children out of the scene, to be copied by Instantiate.</summary>
        public static GameObject Prefab(GameObject root)
        {
            root.prefab = true;
            foreach (Transform child in root.transform.children) Prefab(child.gameObject);
            return root;
        }

        public static void Step(float seconds = 0.02f) => Engine.Step(seconds);

        public static void Run(float seconds, float frame = 0.02f)
        {
            for (int i = (int)Math.Round(seconds / frame); i > 0; i--) Engine.Step(frame);
        }

        // Input for the next frame; an axis keeps its value until set again.
        public static void Axis(string name, float value) => Input.axes[name] = value;
        public static void Button(string name) => Input.buttonsDown.Add(name);
        public static void KeyDown(KeyCode key) => Input.keysDown.Add(key);
        public static void KeyUp(KeyCode key) => Input.keysUp.Add(key);

        /// <summary>Two objects with enabled colliders meet: both get OnTriggerEnter with the other's collider.</summary>
        public static void Meet(GameObject a, GameObject b)
        {
            if (a.activeInHierarchy && b.activeInHierarchy && a.GetComponent<Collider>()?.enabled == true && b.GetComponent<Collider>()?.enabled == true)
                Contact("OnTriggerEnter", a, b);
        }

        public static void Part(GameObject a, GameObject b) => Contact("OnTriggerExit", a, b);

        static void Contact(string message, GameObject a, GameObject b)
        {
            Engine.SendAll(a, message, b.GetComponent<Collider>());
            Engine.SendAll(b, message, a.GetComponent<Collider>());
        }

        public static void BecameInvisible(GameObject target) => Engine.SendAll(target, "OnBecameInvisible");

        public static void PointerEnter(GameObject target)
        {
            foreach (Component c in target.components)
                if (c is IPointerEnterHandler handler) handler.OnPointerEnter(new PointerEventData(EventSystem.current));
        }
    }
}
