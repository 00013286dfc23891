// The host example (a stand-in for Unity's editor, scenes and player input, not part of the game): helpers that build UI objects and find them by path.
using System;
using System.Linq;
using System.Reflection;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Small builders for what a scene file would hold: objects, labelled buttons, texts, audio
/// players, and one child per unset reference field, named after the field.
/// </summary>
public static class HostUI
{
    public static GameObject Go(string name, Transform parent, Vector3 position = default, bool active = true)
    {
        var go = new GameObject(name);
        if (parent) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Add<T>(string name, Transform parent, bool active = true) where T : Component => Go(name, parent, default, active).AddComponent<T>();

    public static TMP_Text Text(string name, Transform parent, string text = "")
    {
        TMP_Text tmp = Add<TextMeshProUGUI>(name, parent);
        tmp.text = text;
        return tmp;
    }

    /// <summary>A text whose content is the translation of an I2 term, as a Localize component gives it.</summary>
    public static TMP_Text Label(string name, Transform parent, string term)
    {
        TMP_Text tmp = Text(name, parent);
        tmp.gameObject.AddComponent<Localize>().mTerm = term;
        return tmp;
    }

    public static Button Button(string name, Transform parent, string term, UnityAction on_click = null, bool active = true)
    {
        var button = Add<Button>(name, parent, active);
        if (term != null) Label("label", button.transform, term);
        if (on_click != null) button.onClick.AddListener(on_click);
        return button;
    }

    public static AudioAssetPlayer Player(string name, Transform parent, string audio_key)
    {
        var player = Add<AudioAssetPlayer>(name, parent);
        player.audioAsset = HostAssets.audio[audio_key];
        return player;
    }

    public static LocalizedTMP Localized(string name, Transform parent, string path) => new LocalizedTMP { text = Text(name, parent), localizationPath = path };

    /// <summary>
    /// Gives every null GameObject or component field (public or [SerializeField]) a child object
    /// named after the field, holding a component of the field's type; game components made this
    /// way are filled in turn.
    /// </summary>
    public static T Fill<T>(T component) where T : Component
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            foreach (FieldInfo field in type.GetFields(flags | BindingFlags.DeclaredOnly))
            {
                if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                if (field.GetValue(component) is UnityEngine.Object existing && existing) continue;
                Type field_type = field.FieldType;
                if (field_type == typeof(GameObject)) field.SetValue(component, Go(field.Name, component.transform));
                else if (field_type == typeof(Transform) || field_type == typeof(RectTransform)) field.SetValue(component, Go(field.Name, component.transform).transform);
                else if (typeof(Component).IsAssignableFrom(field_type) && !field_type.IsAbstract && field_type != typeof(AudioAssetPlayer))
                {
                    Type made = field_type == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : field_type;
                    Component child = Go(field.Name, component.transform).AddComponent(made);
                    if (made.Assembly == typeof(GameManager).Assembly) Fill(child);
                    field.SetValue(component, child);
                }
            }
        return component;
    }

    /// <summary>The object's path from its root, names joined by '/'.</summary>
    public static string PathOf(Transform transform) => transform.parent ? PathOf(transform.parent) + "/" + transform.name : transform.name;

    /// <summary>Live objects whose path ends with the given one (whole names).</summary>
    public static GameObject[] Find(string path) => EngineLoop.AllGameObjects
        .Where(go => ("/" + PathOf(go.transform)).EndsWith("/" + path.Trim('/'), StringComparison.Ordinal)).ToArray();
}
