// Stand-in for UnityEngine.SceneManagement, UnityEngine.Audio, UnityEngine.Events and
// UnityEngine.EventSystems: scene loading through the host's scene table, empty audio, events that
// call their listeners, and pointer events handed to the handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Runtime.RequestScene(sceneName, null); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Runtime.RequestScene(sceneName, op);
            return op;
        }
        /// <summary>
        /// Only the name is filled; buildIndex is always 0 here, while Unity gives the scene's
        /// build index.
        /// </summary>
        public static Scene GetActiveScene() { return new Scene { name = Runtime.SceneName }; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    /// <summary>Keeps its exposed parameters.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Accepts any name and returns true; Unity returns false for a parameter the mixer doesn't
        /// expose.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }
}

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        float playingUntil;
        /// <summary>True while the clip started by Play lasts (one-shots don't count), in game time.</summary>
        public bool isPlaying { get { return Time.time < playingUntil; } }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public void Play() { playingUntil = clip == null ? 0f : loop ? float.MaxValue : Time.time + clip.length; }
        public void Stop() { playingUntil = 0f; }
        public void Pause() { playingUntil = 0f; }
        /// <summary>
        /// Empty: Unity plays the clip once, but here nothing happens and isPlaying stays
        /// unchanged.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener set in the scene: the target's public method by name, with its argument; Instantiate points it at the copy's target.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public string argument;

        internal void Invoke()
        {
            var m = target.GetType().GetMethods().First(x => x.Name == method && x.GetParameters().Length == (argument == null ? 0 : 1));
            m.Invoke(target, argument == null ? null : new object[] { Convert.ChangeType(argument, m.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) });
        }
    }

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        List<PersistentCall> persistentCalls = new List<PersistentCall>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        /// <summary>As the editor's UnityEventTools.AddPersistentListener, with an argument given as text.</summary>
        public void AddPersistentListener(Object target, string method, string argument = null) { persistentCalls.Add(new PersistentCall { target = target, method = method, argument = argument }); }
        public int GetPersistentEventCount() { return persistentCalls.Count; }
        public PersistentCall GetPersistentCall(int index) { return persistentCalls[index]; }
        public void Invoke()
        {
            foreach (PersistentCall p in persistentCalls.ToArray()) p.Invoke();
            foreach (UnityAction a in listeners.ToArray()) a();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int pointerId { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerPress { get; set; }
        public PointerEventData(EventSystem eventSystem) { }
    }
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get { return Object.FindObjectOfType<EventSystem>(); } }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject g) { currentSelectedGameObject = g; }
        /// <summary>
        /// Always false here; Unity returns true while the pointer is over a UI object.
        /// </summary>
        public bool IsPointerOverGameObject() { return false; }
    }
}

// Namespaces that scripts import and use nothing of; one type each, so that the namespace exists.
namespace UnityEngine.Serialization { public sealed class FormerlySerializedAsAttribute : System.Attribute { public FormerlySerializedAsAttribute(string oldName) { } } }
namespace UnityEngine.Networking { public class UnityWebRequest { } }
