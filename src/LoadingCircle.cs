/*
 * One scene overlay toggled through static Show and Hide; Awake registers the instance and starts
 * it hidden, and isVisible tracks the last toggle.
 */
using UnityEngine;

public class LoadingCircle : MonoBehaviour
{
    private static LoadingCircle _instance;
    public static bool isVisible { get; private set; }

    private void Awake()
    {
        _instance = this;
        gameObject.SetActive(false);
    }

    public static void Show()
    {
        _instance.gameObject.SetActive(true);
        isVisible = true;
    }

    public static void Hide()
    {
        _instance.gameObject.SetActive(false);
        isVisible = false;
    }
}
