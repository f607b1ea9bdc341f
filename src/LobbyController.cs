/*
 * Drives the lobby flow. It waits for the level assembler, opens the curtains, then shows a
 * tap-to-continue logo state. A click moves the camera animator out of the logo. When the camera
 * reaches its menu state, the controller spawns a ball and shows the button menu. Play closes the
 * menu and curtains, then swaps the lobby scene for the level scene. Settings and ball menu hide
 * the buttons, open the submenu halfway through the exit animation, and restore the buttons
 * halfway through the submenu's own exit. Each event listener unsubscribes itself, so each hook
 * fires once.
 */
using System.Collections;
using Pelrolor;
using Impulse;
using UnityEngine;

public class LobbyController : MonoBehaviour
{
    // State
    private static bool InLogo = false;

    // Animator
    private static string TriggerEnter = "Enter";
    private static string TriggerExit = "Exit";

    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Animator CameraAnimator;
    public GameObject TapPanel;
    public GameObject ButtonPanel;
    public Animator ButtonAnimator;
    public Transform BallSpawn;
    public BallGenerator BallGenerator;
    public BallSpawner BallSpawner;
    public LobbyRegistration ImpulseRegistration;

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public bool Initialized;
    public bool InLobby;
    public bool MenuOpen;

    // Submenus
    private UiBallMenu UiBallMenu;
    private UiSettings UiSettings;

    // Modules or controllers
    private UiCurtains Curtains;

    private bool StartingLevel;

    private void Awake()
    {
        // Closes the curtains as early as possible so that the scene is hidden until OpenLevel
        // runs.
        GetCurtains();
    }

    private IEnumerator Start()
    {
        // Wait for level assembler
        yield return StartCoroutine(WaitForAssemble());
        
        // Get curtains again, won't work with wrong scene type
        GetCurtains();

        // Hide tap panel
        TapPanel.SetActive(false);

        // Store instances
        UiBallMenu = UiBallMenu.Instance;
        UiSettings = UiSettings.Instance;

        // Trigger level and main menu open
        OpenLevel();
    }

    private IEnumerator WaitForAssemble()
    {
        while (!LevelAssembler.SceneInstance.Assembled)
        {
            yield return null;
        }

        Initialized = true;
    }

    private void GetCurtains()
    {
        // Get from persistent scene
        Curtains = UiCurtains.Instance;

        // Set close state at start if not closed
        if (Curtains != null && !Curtains.IsClosed)
        {
            Curtains.SetCloseState();
        }
    }

    private void Update()
    {
        if (!Initialized)
        {
            return;
        }

        // Check for logo state and input
        if (InLogo && Input.GetMouseButtonDown(0))
        {
            SwitchToLobbyFromLogo();
        }

        // Get menu state
        var menuOpen = CameraAnimator.GetBehaviour<LobbyCameraMenuStateBehaviour>().InMenu;
        // Acts only on the change to true; nothing in this class sets InLobby back to false, so
        // the ball spawns and the menu opens at most once per controller.
        if (menuOpen && InLobby != menuOpen)
        {
            InLobby = menuOpen;
            SwitchLobbyOn();
        }
    }

    private void OpenLevel()
    {
        // Check if not already open
        if (!Curtains.IsOpen)
        {
            // Catch curtains opened event
            Curtains.OnOpen += CurtainsOnOpenListener;

            // Open
            Curtains.Open();
        }
        else
        {
            SetLogoState();
        }
    }

    private void CurtainsOnOpenListener(UiCurtains self)
    {
        // Removed first so a later curtain open does not re-enter the logo state.
        Curtains.OnOpen -= CurtainsOnOpenListener;

        SetLogoState();
    }

    private void SetLogoState()
    {
        // Set logo state
        InLogo = true;
        TapPanel.SetActive(true);
    }

    private void SwitchToLobbyFromLogo()
    {
        // Close logo
        InLogo = false;

        // Hide tap panel
        TapPanel.SetActive(false);

        // Pull into lobby mode
        CameraAnimator.SetBool("InLogo", InLogo);
    }

    private void SwitchLobbyOn()
    {
        // Spawn ball
        var ball = BallGenerator.Generate();
        ImpulseRegistration.Register(ball.GetComponent<Ball>());
        BallSpawner.Spawn(BallSpawn, ball);

        // Open menu
        OpenMenu();
    }

    private void OpenMenu()
    {
        // Play enter animation
        ButtonAnimator.ResetTrigger(TriggerExit);
        ButtonAnimator.SetTrigger(TriggerEnter);

        MenuOpen = true;
    }

    private void CloseMenu()
    {
        // Play exit animation
        ButtonAnimator.ResetTrigger(TriggerEnter);
        ButtonAnimator.SetTrigger(TriggerExit);

        MenuOpen = false;
    }

    public void Play()
    {
        if (!MenuOpen)
        {
            return;
        }

        // StartingLevel is never cleared here, so repeated Play presses during the curtain close
        // start only one scene replace.
        if (StartingLevel)
        {
            return;
        }
        StartingLevel = true;

        // Close menu
        CloseMenu();

        // Close curtains
        Curtains.OnClose += CurtainsOnCloseListener;
        Curtains.Close();
    }

    private void CurtainsOnCloseListener(UiCurtains curtains)
    {
        Curtains.OnClose -= CurtainsOnCloseListener;
        LoadLevel();
    }

    private void LoadLevel()
    {
        // Replace
        SceneLoader.Instance.Replace(Globals.SceneNames.Lobby, Globals.SceneNames.Level);
    }

    private void SwitchToSettings()
    {
        // After CloseMenu, MenuOpen is false, so a second press before the submenu opens returns
        // here and cannot add a second halfway listener.
        if (!MenuOpen)
        {
            return;
        }

        // Catch buttons exit halfway event
        ButtonPanel.GetComponent<AnimationEventHelpers>().OnHalfway += ToSettingsOnHalfwayExitListener;

        // Close menu
        CloseMenu();
    }

    private void ToSettingsOnHalfwayExitListener(AnimationEventHelpers sender)
    {
        ButtonPanel.GetComponent<AnimationEventHelpers>().OnHalfway -= ToSettingsOnHalfwayExitListener;
        OpenSettings();
    }

    private void OpenSettings()
    {
        UiBackground.Instance.FadeIn();

        // The background fades in even when the settings panel is already opening or open; only
        // the open call and its close hook are guarded.
        if (!UiSettings.Opening && !UiSettings.IsOpen)
        {
            UiSettings.OnCloseStart += UiSettingsOnCloseStartListener;
            UiSettings.Open();
        }
    }

    private void UiSettingsOnCloseStartListener(UiSettings self)
    {
        UiSettings.OnCloseStart -= UiSettingsOnCloseStartListener;
        // Closing is handled in two stages: the close start arms the halfway hook, and the halfway
        // point then restores the main menu while the panel is still animating out.
        UiSettings.AnimationEvents.OnHalfway += SettingsOnHalfwayExitListener;
    }

    private void SettingsOnHalfwayExitListener(AnimationEventHelpers sender)
    {
        UiSettings.AnimationEvents.OnHalfway -= SettingsOnHalfwayExitListener;
        SubmenuHalfwayExit();
    }

    private void SwitchToBallMenu()
    {
        if (!MenuOpen)
        {
            return;
        }

        // Catch buttons exit halfway event
        ButtonPanel.GetComponent<AnimationEventHelpers>().OnHalfway += ToBallMenuOnHalfwayExitListener;

        // Close menu
        CloseMenu();
    }

    private void ToBallMenuOnHalfwayExitListener(AnimationEventHelpers sender)
    {
        ButtonPanel.GetComponent<AnimationEventHelpers>().OnHalfway -= ToBallMenuOnHalfwayExitListener;
        OpenBallMenu();
    }

    private void OpenBallMenu()
    {
        // Open main menu
        UiBackground.Instance.FadeIn();

        if (!UiBallMenu.AnimatedOpener.Opening && !UiBallMenu.AnimatedOpener.IsOpen)
        {
            UiBallMenu.AnimatedOpener.OnCloseStart += UiBallMenuOnCloseStartListener;
            UiBallMenu.Open();
        }
    }

    private void UiBallMenuOnCloseStartListener(UiAnimatedOpener self)
    {
        UiBallMenu.AnimatedOpener.OnCloseStart -= UiBallMenuOnCloseStartListener;
        UiBallMenu.AnimatedOpener.AnimationEvents.OnHalfway += BallMenuOnHalfwayExitListener;
    }

    private void BallMenuOnHalfwayExitListener(AnimationEventHelpers sender)
    {
        UiBallMenu.AnimatedOpener.AnimationEvents.OnHalfway -= BallMenuOnHalfwayExitListener;
        SubmenuHalfwayExit();
    }

    private void SubmenuHalfwayExit()
    {
        // Shared by both submenus: fades the background out and replays the button enter
        // animation, which sets MenuOpen again.
        UiBackground.Instance.FadeOut();
        OpenMenu();
    }

    // Hooking buttons
    public void ButtonPlay()
    {
        Play();
    }

    public void ButtonSettings()
    {
        SwitchToSettings();
    }

    public void ButtonBallMenu()
    {
        SwitchToBallMenu();
    }
}
