/*
 * Waits for LevelManager.SceneInstance and its BallProgressChecked flag, then reports newly
 * unlocked balls once. One ball shows OneBallPrefix, a space and the ball's name. More than one
 * ball shows MultipleBallString. UiFader then fades the message in.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

public class UiNewBallsNotifier : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public TextMeshProUGUI Text;
    public string OneBallPrefix;
    public string MultipleBallString;
    public UiFader UiFader;

    private void Start()
    {
        StartCoroutine(WaitForProgress());
    }

    private IEnumerator WaitForProgress()
    {
        // Polled once per frame, since the level manager may not exist yet when this Start runs.
        while (LevelManager.SceneInstance == null)
        {
            yield return null;
        }

        LevelManager levelManager = LevelManager.SceneInstance;
        while (!levelManager.BallProgressChecked)
        {
            yield return null;
        }

        NotifyCheck();
    }

    private void NotifyCheck()
    {
        LevelManager levelManager = LevelManager.SceneInstance;

        var count = levelManager.UnlockedBalls.Count;
        if (count > 0)
        {
            if (count == 1)
            {
                var ball = levelManager.UnlockedBalls[0];

                Text.text = OneBallPrefix + " " + ball.Name;
            }
            else
            {
                Text.text = MultipleBallString;
            }

            UiFader.FadeIn();
        }

        // Runs whether or not a message was shown, so the check happens only once.
        gameObject.SetActive(false);
    }
}
