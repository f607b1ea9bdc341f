/*
 * Turns the tower around its vertical axis from player input and counts completed floors. After
 * the generator finishes, RegisterFloors fills Floors without the first and last floor and
 * subscribes to play floors. Update converts touch, joystick or mouse input into TurnInput.
 * FixedUpdate turns touch slides into TurnInput, then, if TurningAllowed, clamps it into TurnSpeed
 * and rotates the rigidbody. Completed play floors advance CurrentFloor, and reaching FloorCount
 * raises OnTowerCompleted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Tower : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public FloorDestroyer FloorDestroyer;

    [Header(EditorAttentionHeaders.ForWatchingAndEditor)]
    public float MouseTurnSpeed = 2f;
    public float TouchTurnSpeed = 10f;
    public float JoystickTurnSpeed = 200f;
    public float MaxTurnSpeed = 100f;
    public bool TurningRightAllowed = true;
    public bool TurningLeftAllowed = true;

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public bool TurningAllowed = false;
    public int CurrentFloor;
    public int FloorCount;
    public bool Completed = false;
    public List<Floor> Floors = new List<Floor>();
    public GameObject StartFloorObject;
    public GameObject FinishFloorObject;
    public float TurnSpeed = 0f;
    public bool Initialized;

    public static Tower SceneInstance { get; private set; }
    public float TurnInput { get; private set; }

    public event EventWithSelf<Tower> OnTowerCompleted; 
    public event EventWithSelf<Floor> OnFloorCompleted;

    Rigidbody Rigidbody;
    /// <summary>
    /// Horizontal touch movement accumulated across frames and consumed once per physics step.
    /// </summary>
    float FuTouchDeltaPositionX = 0f;

    void Awake()
    {
        // Assigned in Awake so that other scripts can find the tower from their Start.
        SceneInstance = this;
    }

    void Start()
    {
        Rigidbody = GetComponent<Rigidbody>();
        StartCoroutine(WaitAndStart());
    }

    IEnumerator WaitAndStart()
    {
        while (!TowerGenerator.SceneInstance.Generated)
        {
            yield return null;
        }

        RegisterFloors();
    }

    void RegisterFloors()
    {
        Floor[] floors = GetComponentsInChildren<Floor>();
        // GetComponentsInChildren returns floors in hierarchy order, so the start floor must be
        // the first child floor and the finish floor the last.
        Floors = floors.ToList();

        // transform.Find searches direct children by name, so a missing StartFloor or FinishFloor
        // throws here.
        StartFloorObject = GetStartFloor();
        FinishFloorObject = GetFinishFloor();

        Floors.RemoveAt(0); // remove start floor
        Floors.RemoveAt(Floors.Count - 1); // remove end floor

        // This iterates the full array, so the start and finish floors are subscribed too if they
        // are marked PlayFloor.
        foreach (Floor floor in floors)
        {
            if (floor.PlayFloor)
            {
                floor.OnFloorComplete += OnFloorCompleteListener;
            }
        }
        Initialized = true;
    }

    void Update()
    {
        if (!Initialized)
        {
            return;
        }
        TurnInputUpdate();
    }

    void FixedUpdate()
    {
        TurnFixedUpdate();
    }

    void TurnInputUpdate()
    {
        // Touch input
        if (Settings.TouchSupported)
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                if (Settings.TouchInputType == Settings.TouchInputTypeEnum.SlideSpeed)
                {
                    if (touch.phase == TouchPhase.Moved && touch.deltaTime != 0f)
                    {
                        // Scaling by Time.deltaTime / touch.deltaTime rescales the touch's
                        // movement to this frame's length. For example, 30 px over a 0.033 s touch
                        // interval in a 0.016 s frame adds about 14.5 px.
                        FuTouchDeltaPositionX += touch.deltaPosition.x * Time.deltaTime / touch.deltaTime;
                    }
                }
                if (Settings.TouchInputType == Settings.TouchInputTypeEnum.Joystick)
                {
                    float joystickValue = Pelrolor.Joystick.GetInput();
                    TurnInput = joystickValue * JoystickTurnSpeed;
                }
            }
            else
            {
                // With no touch, slide input leaves TurnInput for TurnFixedUpdate to zero, while
                // joystick input resets it at once.
                if (Settings.TouchInputType != Settings.TouchInputTypeEnum.SlideSpeed)
                {
                    TurnInput = 0f;
                }
            }
        }

        // Mouse input
        if (Settings.MouseSupported)
        {
            // This runs after the touch branch, so where both are supported the mouse state
            // decides TurnInput; with the button up it becomes 0.
            if (Input.GetMouseButton(0))
            {
                if (Settings.TouchInputType == Settings.TouchInputTypeEnum.SlideSpeed)
                {
                    // Mouse X is movement per frame, so dividing by deltaTime gives a rate. Moving
                    // the mouse left yields a positive TurnInput.
                    TurnInput = -Input.GetAxis("Mouse X") / Time.deltaTime;
                    TurnInput *= MouseTurnSpeed;
                }
                if (Settings.TouchInputType == Settings.TouchInputTypeEnum.Joystick)
                {
                    float joystickValue = Pelrolor.Joystick.GetInput();
                    TurnInput = joystickValue * JoystickTurnSpeed;
                }
            }
            else
            {
                TurnInput = 0f;
            }
        }
    }

    void TurnFixedUpdate()
    {
        if (Settings.TouchSupported)
        {
            if (Settings.TouchInputType == Settings.TouchInputTypeEnum.SlideSpeed)
            {
                if (FuTouchDeltaPositionX != 0)
                {
                    // Normalises by screen width. For example, 20 px on a 1000 px screen gives -2,
                    // and multiplying by TouchTurnSpeed 10 gives a TurnInput of -20.
                    TurnInput = -FuTouchDeltaPositionX / Screen.width * 100f;
                    TurnInput *= TouchTurnSpeed;
                }
                else if (!Settings.MouseSupported || !Input.GetMouseButton(0))
                {
                    TurnInput = 0f;
                }
                FuTouchDeltaPositionX = 0f;
            }
        }
        if (!TurningAllowed)
        {
            return;
        }

        // With sensitivity 1 and MaxTurnSpeed 100, a TurnInput of -20 stays -20, while 150 is
        // clipped to 100.
        TurnSpeed = Mathf.Clamp(TurnInput * Settings.InputSensitivity, -MaxTurnSpeed, MaxTurnSpeed);
        // A blocked direction removes only that sign. With right turning off, positive speeds
        // become 0 and negative ones pass through.
        if (!TurningRightAllowed)
        {
            TurnSpeed = Mathf.Min(TurnSpeed, 0f);
        }
        if (!TurningLeftAllowed)
        {
            TurnSpeed = Mathf.Max(TurnSpeed, 0f);
        }

        // TurnSpeed is in degrees per second: -20 at a 0.02 s step rotates -0.4 degrees around Y.
        Quaternion deltaRotation = Quaternion.Euler(0f, TurnSpeed * Time.fixedDeltaTime, 0f);
        Rigidbody.MoveRotation(Rigidbody.rotation * deltaRotation);
    }

    /// <summary>
    /// Returns start floor GameObject
    /// </summary>
    public GameObject GetStartFloor()
    {
        return transform.Find("StartFloor").gameObject;
    }

    /// <summary>
    /// Returns finish floor GameObject
    /// </summary>
    public GameObject GetFinishFloor()
    {
        return transform.Find("FinishFloor").gameObject;
    }

    private void OnFloorCompleteListener(Floor floor)
    {
        CurrentFloor++;
        OnFloorCompleted?.Invoke(floor);
        // The check uses >=, so every completion after the count is reached raises
        // OnTowerCompleted again.
        if (CurrentFloor >= FloorCount)
        {
            Completed = true;
            OnTowerCompleted?.Invoke(this);
        }
    }
}
