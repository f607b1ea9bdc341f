/*
 * Runs the in-level menu and the hand-off between it and the settings and ball menus. Opening
 * activates MenuRootObject, stops tower turning via LevelManager and plays AnimatedMenuOpener.
 * Tower turning resumes at the close animation's halfway event. Going to a submenu closes the menu
 * window and opens the submenu at that halfway event. When the submenu starts closing, its own
 * halfway event reopens the menu window. UiBackground fades in while the menu opens or is open and
 * fades out after a halfway close. The root is deactivated once the opener is shut and the
 * background is transparent.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class UiLevel : MonoBehaviour
{
    public static UiLevel SceneInstance { get; private set; }

    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public GameObject MenuRootObject;
    public Pelrolor.UiAnimatedOpener AnimatedMenuOpener;

    private LevelManager LevelManager;
    private UiSettings UiSettings;
    private UiBallMenu UiBallMenu;

    /// <summary>
    /// Set at the halfway point of a real close and cleared when the root is deactivated. It gates
    /// the background fade-out.
    /// </summary>
    private bool MenuHalfwayClosed;
    /// <summary>
    /// True from a submenu request until the menu window is fully open again. It blocks Cancel and
    /// keeps MenuOpen true.
    /// </summary>
    private bool InSubmenu;

    /// <summary>
    /// MenuOpen also covers submenu time, so callers see the menu as open while its own window is
    /// shut.
    /// </summary>
    public bool MenuOpen => AnimatedMenuOpener.IsOpen || AnimatedMenuOpener.Opening || InSubmenu;

    private void Awake()
    {
        SceneInstance = this;
    }

    private void Start()
    {
        LevelManager = LevelManager.SceneInstance;
        UiSettings = UiSettings.Instance;
    }

    private void Update()
    {
        UpdateBackground();

        if (AnimatedMenuOpener.IsOpen == false && AnimatedMenuOpener.Opening == false)
        {
            // The root waits for the background to reach zero alpha so the fade is not cut off.
            // With no UiBackground it is deactivated at once.
            if (UiBackground.Instance == null || UiBackground.Instance.CanvasGroup.alpha <= 0)
            {
                MenuHalfwayClosed = false;
                MenuRootObject.gameObject.SetActive(false);
            }
        }

        if (AnimatedMenuOpener.IsOpen && AnimatedMenuOpener.Closing == false)
        {
            // The window being fully open again means any submenu round trip is over.
            InSubmenu = false;
        }

        UpdateHotkeys();
    }

    private void UpdateBackground()
    {
        // Nothing to fade while the root is inactive.
        if (MenuRootObject.activeSelf == false)
            return;

        var background = UiBackground.Instance;
        if (AnimatedMenuOpener.Opening || (AnimatedMenuOpener.IsOpen && AnimatedMenuOpener.Closing == false))
        {
            background.FadeIn();
        }
        else
        {
            if (MenuHalfwayClosed)
            {
                background.FadeOut();
            }
        }
    }

    private void UpdateHotkeys()
    {
        // Cancel is ignored while in a submenu. CloseMenu's checks make a held button harmless.
        if (Input.GetButton("Cancel") && InSubmenu == false)
        {
            CloseMenu();
        }
    }

    public void OpenMenu()
    {
        if (MenuRootObject.activeSelf == false)
        {
            MenuRootObject.SetActive(true);
            LevelManager.TrySetTowerTurning(false);

            OpenMenuWindow();
        }
    }

    public void CloseMenu()
    {
        if (MenuRootObject.activeSelf && AnimatedMenuOpener.Closing == false && AnimatedMenuOpener.IsOpen)
        {
            // Subscribing before Close makes sure the halfway event is caught. The handler removes
            // itself.
            AnimatedMenuOpener.AnimationEvents.OnHalfway += MenuOnHalfwayExitListener;
            CloseMenuWindow();
        }
    }

    private void MenuOnHalfwayExitListener(AnimationEventHelpers sender)
    {
        AnimatedMenuOpener.AnimationEvents.OnHalfway -= MenuOnHalfwayExitListener;
        LevelManager.TrySetTowerTurning(true);
        MenuHalfwayClosed = true;
    }

    private void OpenMenuWindow()
    {
        if (AnimatedMenuOpener.Opening == false && AnimatedMenuOpener.IsOpen == false)
        {
            AnimatedMenuOpener.Open();
        }
    }

    private void CloseMenuWindow()
    {
        if (AnimatedMenuOpener.Closing == false && AnimatedMenuOpener.IsOpen == true)
        {
            AnimatedMenuOpener.Close();
        }
    }

    private void OpenSettings()
    {
        // Ignored while a submenu is already active or the menu is closing, so only one hand-off
        // chain is ever subscribed.
        if (InSubmenu || AnimatedMenuOpener.Closing)
            return;

        InSubmenu = true;
        UiSettings = UiSettings.Instance;
        // This uses its own halfway handler instead of MenuOnHalfwayExitListener. Tower turning
        // stays off, and MenuHalfwayClosed stays false, so the background does not fade out.
        AnimatedMenuOpener.AnimationEvents.OnHalfway += MenuToSettingsOnHalfwayExitListener;
        CloseMenuWindow();
    }

    private void MenuToSettingsOnHalfwayExitListener(AnimationEventHelpers sender)
    {
        AnimatedMenuOpener.AnimationEvents.OnHalfway -= MenuToSettingsOnHalfwayExitListener;

        if (!UiSettings.Opening && !UiSettings.IsOpen)
        {
            // Subscribing to OnCloseStart before opening lets the return trip be tracked.
            UiSettings.OnCloseStart += UiSettingsOnCloseStartListener;
            UiSettings.Open();
        }
    }

    private void UiSettingsOnCloseStartListener(UiSettings self)
    {
        UiSettings.OnCloseStart -= UiSettingsOnCloseStartListener;
        // Settings' halfway event is watched only after its close has started, so that event
        // reopens the menu window.
        UiSettings.AnimationEvents.OnHalfway += SettingsOnHalfwayExitListener;
    }

    private void SettingsOnHalfwayExitListener(AnimationEventHelpers sender)
    {
        UiSettings.AnimationEvents.OnHalfway -= SettingsOnHalfwayExitListener;
        OpenMenuWindow();
    }

    private void OpenBallMenu()
    {
        if (InSubmenu || AnimatedMenuOpener.Closing)
            return;

        InSubmenu = true;
        UiBallMenu = UiBallMenu.Instance;
        AnimatedMenuOpener.AnimationEvents.OnHalfway += MenuToBallMenuOnHalfwayExitListener;
        CloseMenuWindow();
    }

    private void MenuToBallMenuOnHalfwayExitListener(AnimationEventHelpers sender)
    {
        AnimatedMenuOpener.AnimationEvents.OnHalfway -= MenuToBallMenuOnHalfwayExitListener;

        // Same hand-off as for settings, using the ball menu's opener events.
        if (!UiBallMenu.AnimatedOpener.Opening && !UiBallMenu.AnimatedOpener.IsOpen)
        {
            UiBallMenu.AnimatedOpener.OnCloseStart += UiBallMenuOnCloseStartListener;
            UiBallMenu.Open();
        }
    }

    private void UiBallMenuOnCloseStartListener(Pelrolor.UiAnimatedOpener sender)
    {
        UiBallMenu.AnimatedOpener.OnCloseStart -= UiBallMenuOnCloseStartListener;
        UiBallMenu.AnimatedOpener.AnimationEvents.OnHalfway += BallMenuOnHalfwayExitListener;
    }

    private void BallMenuOnHalfwayExitListener(AnimationEventHelpers sender)
    {
        UiBallMenu.AnimatedOpener.AnimationEvents.OnHalfway -= BallMenuOnHalfwayExitListener;
        OpenMenuWindow();
    }

    public void ButtonOpenMenu()
    {
        OpenMenu();
    }

    public void ButtonCloseMenu()
    {
        CloseMenu();
    }

    public void ButtonSettings()
    {
        OpenSettings();
    }

    public void ButtonBallMenu()
    {
        OpenBallMenu();
    }
}
