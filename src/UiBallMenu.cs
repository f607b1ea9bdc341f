/*
 * Shows the ball selection window and keeps two markers on whatever BallsDataManager reports as
 * selected: a group button or a single ball item. Start waits until BallsDataManager.Instance
 * exists, caches it and the items under both containers, then sets Initialized. Update does
 * nothing before that. Open activates the canvas and plays AnimatedOpener. Close plays the closing
 * animation and deactivates the canvas only when the opener raises OnClose. The group buttons
 * forward their choice to BallsDataManager, and the markers follow on the next Update.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class UiBallMenu : MonoBehaviour
{
    public static UiBallMenu Instance { get; private set; }

    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Canvas Canvas;
    public Pelrolor.UiAnimatedOpener AnimatedOpener;
    public Transform AllButtonTransform;
    public Transform DefaultButtonTransform;
    public Transform ProgressButtonTransform;
    public Transform GroupSelectionMarker;
    public Transform SpecificSelectionMarker;
    public Transform DefaultContainer;
    public Transform ProgressContainer;
    public Button ProgressButton;

    private BallsDataManager BallsDataManager;
    private UiBallSelectionItem[] DefaultBallItems;
    private UiBallSelectionItem[] ProgressBallItems;
    public bool Initialized { get; set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Start runs as a coroutine and polls once per frame, because the manager may appear after
    /// this component. Initialized keeps Update idle until the caches are filled.
    /// </summary>
    private IEnumerator Start()
    {
        while (BallsDataManager.Instance == null)
        {
            yield return null;
        }
        BallsDataManager = BallsDataManager.Instance;

        // Passing true also collects items on inactive children, so items in a hidden container
        // are still found.
        DefaultBallItems = DefaultContainer.GetComponentsInChildren<UiBallSelectionItem>(true);
        ProgressBallItems = ProgressContainer.GetComponentsInChildren<UiBallSelectionItem>(true);

        Initialized = true;
    }

    private void Update()
    {
        if (Initialized == false)
            return;

        // The progress group button can be pressed only while the manager reports progress balls.
        ProgressButton.interactable = BallsDataManager.HaveProgressBalls();

        UpdateSelection();
        UpdateHotkeys();
    }

    private void UpdateSelection()
    {
        // With a specific selection only the specific marker is used. It is hidden when no item
        // matches, for example when the index is -1 or the group is All.
        if (BallsDataManager.SpecificSelection)
        {
            if (GroupSelectionMarker.gameObject.activeSelf)
            {
                GroupSelectionMarker.gameObject.SetActive(false);
            }

            var selectedItem = FindSelectedItem();
            if (selectedItem != null)
            {
                if (SpecificSelectionMarker.gameObject.activeSelf == false)
                {
                    SpecificSelectionMarker.gameObject.SetActive(true);
                }

                SpecificSelectionMarker.position = selectedItem.MarkerPositionTransform.position;
            }
            else
            {
                if (SpecificSelectionMarker.gameObject.activeSelf == true)
                {
                    SpecificSelectionMarker.gameObject.SetActive(false);
                }
            }
        }
        else //Group selection
        {
            if (SpecificSelectionMarker.gameObject.activeSelf)
            {
                SpecificSelectionMarker.gameObject.SetActive(false);
            }

            Transform positionObject = null;
            // Any SelectionEnum value not listed leaves positionObject null. The group marker is
            // then switched on and immediately hidden again below.
            switch (BallsDataManager.Selection)
            {
                case BallsDataManager.SelectionEnum.All:
                    positionObject = AllButtonTransform;
                    break;
                case BallsDataManager.SelectionEnum.Default:
                    positionObject = DefaultButtonTransform;
                    break;
                case BallsDataManager.SelectionEnum.Progress:
                    positionObject = ProgressButtonTransform;
                    break;
            }

            if (GroupSelectionMarker.gameObject.activeSelf == false)
            {
                GroupSelectionMarker.gameObject.SetActive(true);
            }

            if (positionObject != null)
            {
                GroupSelectionMarker.position = positionObject.position;
            }
            else
            {
                if (GroupSelectionMarker.gameObject.activeSelf)
                {
                    GroupSelectionMarker.gameObject.SetActive(false);
                }
            }
        }
    }

    private void UpdateHotkeys()
    {
        // GetButton is true on every frame the button is held. Close's own checks stop repeated
        // calls from restarting the animation.
        if (Input.GetButton("Cancel"))
        {
            Close();
        }
    }

    public void Open()
    {
        // Open does nothing while the canvas is already active, even if a close animation is still
        // running.
        if (Canvas.gameObject.activeSelf == false)
        {
            Canvas.gameObject.SetActive(true);

            if (AnimatedOpener.IsOpen == false && AnimatedOpener.Opening == false)
            {
                AnimatedOpener.Open();
            }
        }
    }

    public void Close()
    {
        // Acts only while fully open and not already closing, so the listener is added at most
        // once per close.
        if (Canvas.gameObject.activeSelf && AnimatedOpener.IsOpen && AnimatedOpener.Closing == false)
        {
            AnimatedOpener.OnClose += AnimatedOpenerOnCloseListener;
            AnimatedOpener.Close();
        }
    }

    private void AnimatedOpenerOnCloseListener(Pelrolor.UiAnimatedOpener self)
    {
        // Unsubscribing first makes the handler run once per Close call.
        AnimatedOpener.OnClose -= AnimatedOpenerOnCloseListener;
        Canvas.gameObject.SetActive(false);
    }

    private UiBallSelectionItem FindSelectedItem()
    {
        if (BallsDataManager.SpecificSelection == false)
            return null;

        if (BallsDataManager.SpecificSelectionIndex == -1)
            return null;

        // Only the Default and Progress groups have item arrays, so a specific selection in any
        // other group finds nothing.
        if (BallsDataManager.Selection == BallsDataManager.SelectionEnum.Default)
        {
            return FindSelectedItem(DefaultBallItems);
        }
        else if (BallsDataManager.Selection == BallsDataManager.SelectionEnum.Progress)
        {
            return FindSelectedItem(ProgressBallItems);
        }

        return null;
    }

    private UiBallSelectionItem FindSelectedItem(UiBallSelectionItem[] array)
    {
        if (BallsDataManager.SpecificSelection == false)
            return null;

        if (BallsDataManager.SpecificSelectionIndex == -1)
            return null;

        // Array.Find returns null when no item's Index matches. Items set their Index in their own
        // Start and hold -1 until then.
        return System.Array.Find(array, x => x.Index == BallsDataManager.SpecificSelectionIndex);
    }

    public void ButtonClose()
    {
        Close();
    }

    public void ButtonSelectAll()
    {
        BallsDataManager.SelectGroup(BallsDataManager.SelectionEnum.All);
    }
    public void ButtonSelectDefault()
    {
        BallsDataManager.SelectGroup(BallsDataManager.SelectionEnum.Default);
    }
    public void ButtonSelectProgress()
    {
        BallsDataManager.SelectGroup(BallsDataManager.SelectionEnum.Progress);
    }
}
