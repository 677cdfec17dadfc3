using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on the floating-text container (MainMenu.FloatingTextController). Shows short-lived texts at
/// a world point that rise and are then removed.
/// </summary>
public class FloatingTextManager : MonoBehaviour
{
    static FloatingTextManager instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The text stays for hold seconds, then rises at speed (world units per second) for duration
    /// seconds and is destroyed. A null parent means the container.
    /// </summary>
    public static void CreateFloatingText(string text, Vector3 worldPos, float duration = 0.5f, float hold = 0f, float speed = 2f,
        Vector2 size = default(Vector2), Transform parent = null, Color? color = null, TextAnchor anchor = TextAnchor.MiddleCenter)
    {
        if (instance == null)
        {
            return;
        }
        GameObject go = new GameObject("FloatingText");
        RectTransform rect = go.AddComponent<RectTransform>();
        rect.SetParent(parent != null ? parent : instance.transform, false);
        if (size != Vector2.zero)
        {
            rect.sizeDelta = size;
        }
        rect.position = worldPos;
        Text label = go.AddComponent<Text>();
        label.text = text;
        label.color = color ?? Color.white;
        label.alignment = anchor;
        instance.StartCoroutine(Rise(rect, duration, hold, speed));
    }

    static IEnumerator Rise(Transform rect, float duration, float hold, float speed)
    {
        if (hold > 0f)
        {
            yield return new WaitForSeconds(hold);
        }
        for (float t = 0f; t < duration && rect != null; t += Time.deltaTime)
        {
            rect.position += Vector3.up * speed * Time.deltaTime;
            yield return null;
        }
        if (rect != null)
        {
            Destroy(rect.gameObject);
        }
    }
}
