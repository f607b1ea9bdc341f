/*
 * Toggles an options panel. The button flips IsOpen, and Update applies any change to the panel's
 * active state, whether it came from the button or the inspector. _IsOpen holds the last applied
 * value.
 */
using UnityEngine;
using Pelrolor;
using UnityEngine.UI;

public class UiTesting : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Button SwitchButton;
    public GameObject Options;

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public bool IsOpen;
    private bool _IsOpen;

    void Start()
    {
        IsOpen = Options.activeSelf;
        _IsOpen = IsOpen;
    }

    void Update()
    {
        if (IsOpen != _IsOpen)
        {
            _IsOpen = IsOpen;
            Options.SetActive(IsOpen);
        }
    }

    public void ButtonSwitch()
    {
        IsOpen = !IsOpen;
    }
}
