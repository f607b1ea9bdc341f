/*
 * Plays a list of audio sources on a schedule measured from the component's first Update. Each
 * frame, Update advances a clock and starts a PlayCycleOperator coroutine for each pending element
 * whose StartTime has passed, then drops that element from the pending list so it fires once. The
 * coroutine either stops the source after EndTime seconds or waits for it to end by itself. A
 * shared counter of running coroutines lets Update set Finished once nothing is pending or
 * playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioSourceTimeLine : MonoBehaviour
{
    [Header(EditorAttentionHeaders.OptionallyEditorFilledValues)]
    public List<TimeLineElementStruct> TimeLineElements;

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public bool Finished;

    private List<TimeLineElementStruct> UnplayedElements;
    private float CurrentTime;
    private int PlayCycles;

    [Serializable]
    public struct TimeLineElementStruct
    {
        public AudioSource AudioSource;
        public float StartTime;
        public float EndTime;
    }

    // Start is called before the first frame update
    void Start()
    {
        UnplayedElements = new List<TimeLineElementStruct>(TimeLineElements);
    }

    // Update is called once per frame
    void Update()
    {
        CurrentTime += Time.deltaTime;

        List<int> playedIndexes = new List<int>();
        // Walks backwards so the collected indexes come out in descending order; removing them in
        // that order keeps the indexes still to be removed valid.
        for (int i = UnplayedElements.Count - 1; i >= 0; i--)
        {
            TimeLineElementStruct element = UnplayedElements[i];
            if (CurrentTime > element.StartTime)
            {
                StartCoroutine(PlayCycleOperator(element));
                playedIndexes.Add(i);
            }
        }
        foreach (int index in playedIndexes)
        {
            UnplayedElements.RemoveAt(index);
        }

        // StartCoroutine runs PlayCycleOperator up to its first yield immediately, so PlayCycles
        // already counts the cycles started this frame when this check runs.
        if (UnplayedElements.Count == 0 && PlayCycles == 0)
        {
            Finished = true;
        }
    }

    private IEnumerator PlayCycleOperator(TimeLineElementStruct element)
    {
        element.AudioSource.Play();

        PlayCycles += 1;

        // A positive EndTime is a maximum play duration in seconds, counted from the first frame
        // after Play; zero or negative means play until the source stops.
        if (element.EndTime > 0)
        {
            float currentTime = 0;
            while (currentTime < element.EndTime)
            {
                yield return null;

                currentTime += Time.deltaTime;
                if (!element.AudioSource.isPlaying)
                {
                    break;
                }
            }
            
            if (element.AudioSource.isPlaying)
            {
                element.AudioSource.Stop();
            }
        }
        else
        {
            while (element.AudioSource.isPlaying)
            {
                yield return null;
            }
        }

        PlayCycles -= 1;
    }
}
