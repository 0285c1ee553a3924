// TEMPORARY declaration skeleton: replaced by the real engine stand-in files.
namespace UnityEngine {
public class Object { public static implicit operator bool(Object o) => !ReferenceEquals(o, null); }
public class GameObject : Object {}
public class Component : Object {}
public class Transform : Component, System.Collections.IEnumerable { public System.Collections.IEnumerator GetEnumerator() => null; }
public class Behaviour : Component {}
public class MonoBehaviour : Behaviour { public GameObject gameObject; public Transform transform; public string name; public static void Destroy(Object o){} public static void DestroyImmediate(Object o){} public static void DontDestroyOnLoad(Object o){} public static T Instantiate<T>(T o) where T:Object => o; public static Object Instantiate(Object o)=>o; public void Invoke(string m,float t){} public bool IsInvoking(string m)=>false; public object StartCoroutine(System.Collections.IEnumerator e)=>null; public void StopAllCoroutines(){} public Camera camera; public Animation animation; }
public class Camera : Behaviour {} public class Animation : Behaviour, System.Collections.IEnumerable { public System.Collections.IEnumerator GetEnumerator() => null; } public class Animator : Behaviour {} public class AudioSource : Behaviour {}
public class Renderer : Component {} public class MeshRenderer : Renderer {} public class SkinnedMeshRenderer : Renderer {} public class TrailRenderer : Renderer {}
public class MeshFilter : Component {} public class ParticleSystem : Component {} public class Collider : Component {} public class BoxCollider : Collider {} public class CharacterController : Collider {}
public class GUITexture : Behaviour {} public class TextMesh : Component {}
public class Texture : Object {} public class AudioClip : Object {} public class Material : Object {} public class Mesh : Object {} public class TextAsset : Object {} public class AssetBundle : Object {}
public struct Vector2 {} public struct Vector3 {} public struct Quaternion {} public struct Color {} public struct Rect {} public struct RaycastHit {} public struct Ray {} public struct LayerMask {} public struct CombineInstance {} public struct Touch {}
public enum TouchPhase {} public enum RuntimePlatform {} public enum Space {} public enum WrapMode {}
public static class Mathf {} public static class Random {} public static class Time {} public static class Debug {} public static class Input {} public static class Application {} public static class SystemInfo {} public static class Screen {} public static class PlayerPrefs {} public static class Resources {} public static class Physics {} public static class Caching {}
public class YieldInstruction {} public class WWW {} public class WaitForSeconds : YieldInstruction {} public class AnimationState {} public class GUIContent {} public class TextEditor {} public class AndroidJavaObject {} public class AndroidJavaClass : AndroidJavaObject {}
}
public class UIRect : UnityEngine.MonoBehaviour {} public class UIWidget : UIRect {} public class UILabel : UIWidget {} public class UIBasicSprite : UIWidget {} public class UISprite : UIBasicSprite {} public class UITexture : UIBasicSprite {}
public class UIAtlas : UnityEngine.MonoBehaviour {} public class UIWidgetContainer : UnityEngine.MonoBehaviour {} public class UIGrid : UIWidgetContainer {} public class UIButtonColor : UIWidgetContainer {} public class UIButton : UIButtonColor {}
public class UIEventListener : UnityEngine.MonoBehaviour { public delegate void VoidDelegate(UnityEngine.GameObject go); } public class UIEventTrigger : UnityEngine.MonoBehaviour {} public class EventDelegate { public delegate void Callback(); }
public class UIInput : UnityEngine.MonoBehaviour {} public class UIToggle : UIWidgetContainer {} public class UIProgressBar : UIWidgetContainer {} public class UISlider : UIProgressBar {} public class UIScrollBar : UIProgressBar {}
public class UIScrollView : UnityEngine.MonoBehaviour {} public class UIDragScrollView : UnityEngine.MonoBehaviour {} public class UIPanel : UIRect {} public class UIPopupList : UIWidgetContainer {}
public class UICamera : UnityEngine.MonoBehaviour {} public class UIPlaySound : UnityEngine.MonoBehaviour {} public class UISpriteAnimation : UnityEngine.MonoBehaviour {}
public class UITweener : UnityEngine.MonoBehaviour {} public class TweenPosition : UITweener {} public class TweenScale : UITweener {} public class TweenRotation : UITweener {} public class TweenAlpha : UITweener {} public class TweenFOV : UITweener {}
public class TypewriterEffect : UnityEngine.MonoBehaviour {} public static class NGUITools {}
