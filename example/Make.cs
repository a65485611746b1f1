// The host's part: what the engine's editor would hold as scene and prefab files, objects made in
// code with the names, tags, colliders and inspector values the scripts read.
using UnityEngine;

namespace Example
{
    static class Make
    {
        /// <summary>
        /// Sets the parent before the position, so x, y and z are local to the parent and are world
        /// coordinates only when no parent is given; the object is switched off last, after its
        /// tag, parent and position are set.
        /// </summary>
        public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, string tag = "Untagged", bool active = true)
        {
            GameObject go = new GameObject(name);
            go.tag = tag;
            if (parent != null) go.transform.parent = parent.transform;
            go.transform.localPosition = new Vector3(x, y, z);
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// Puts the new component on a new child at the parent's origin; a null parent makes it a
        /// root object instead.
        /// </summary>
        public static T Add<T>(GameObject parent, string name, bool active = true) where T : Component, new()
        {
            return Obj(name, parent, active: active).AddComponent<T>();
        }

        public static UILabel Label(GameObject parent, string name, string text = "", bool active = true)
        {
            UILabel label = Add<UILabel>(parent, name, active);
            label.text = text;
            return label;
        }

        public static UISprite Sprite(GameObject parent, string name, string spriteName, bool active = true)
        {
            UISprite sprite = Add<UISprite>(parent, name, active);
            sprite.spriteName = spriteName;
            return sprite;
        }

        /// <summary>
        /// The button is a sprite showing the "button" image with a UIButton on the same object; a
        /// null method leaves onClick empty, so tapping the button calls nothing.
        /// </summary>
        public static UIButton Button(GameObject parent, string name, MonoBehaviour target, string method)
        {
            GameObject go = Sprite(parent, name, "button").gameObject;
            UIButton button = go.AddComponent<UIButton>();
            if (method != null) button.onClick.Add(new EventDelegate(target, method));
            return button;
        }

        /// <summary>
        /// The box is width wide and deep and height tall. Its centre is raised by half the height
        /// so its base sits on the object's origin, and is moved forward along local z. For
        /// example, Trigger(go, 10, 2) spans 10 × 2 × 10 with its centre at (0, 1, 0).
        /// </summary>
        public static BoxCollider Trigger(GameObject go, float width, float height, float forward = 0)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(width, height, width);
            box.center = new Vector3(0, height * 0.5f, forward);
            return box;
        }

        /// <summary>A tween that waits, switched off, until the code plays it.</summary>
        public static T Tween<T>(GameObject go, float duration) where T : UITweener, new()
        {
            T tween = go.AddComponent<T>();
            tween.duration = duration;
            tween.enabled = false;
            return tween;
        }

        public static TweenAlpha Fade(GameObject go, float from, float to, float duration)
        {
            // From and to are alpha values, and like every Tween the fade stays disabled until it
            // is played.
            TweenAlpha tween = Tween<TweenAlpha>(go, duration);
            tween.from = from;
            tween.to = to;
            return tween;
        }

        /// <summary>
        /// Only the name is set on the clip.
        /// </summary>
        public static AudioClip Clip(string name)
        {
            return new AudioClip { name = name };
        }
    }
}
