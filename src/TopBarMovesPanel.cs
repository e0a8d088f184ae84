/*
 * Shows a two-digit moves counter with one Spine skeleton per digit. SetMoves jumps straight to a
 * value. StartUpdateMovesAnim plays one ones-digit transition per added move, queued on track 0.
 * When a 9_0 ones transition starts, OnAnimStart plays the matching tens transition, using a tens
 * value queued in savedTens. Start must subscribe and create the queue before any animated update.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;
using Spine;

public class TopBarMovesPanel : MonoBehaviour
{
    [SerializeField] private SkeletonGraphic onesSpine;
    [SerializeField] private SkeletonGraphic tensSpine;

    private int currentMoves;
    /// <summary>
    /// Tens values waiting for their 9_0 ones transitions, dequeued in order; SetMoves clears it.
    /// </summary>
    private Queue<int> savedTens;

    private void Start()
    {
        onesSpine.AnimationState.Start += OnAnimStart;
        savedTens = new Queue<int>();
    }

    private void OnDestroy()
    {
        onesSpine.AnimationState.Start -= OnAnimStart;
    }

    public void SetMoves(int moves)
    {
        if (moves < 0)
        {
            return;
        }

        // 27 splits into tens 2 and ones 7. The tens skeleton is hidden for values under 10.
        int tens = moves / 10;
        int ones = moves % 10;

        StartOnesSkeletonAnimaiton(ones.ToString(), false);
        tensSpine.gameObject.SetActive(tens == 0 ? false : true);
        StartTensSkeletonAnimation(tens.ToString(), false);

        currentMoves = moves;
        // Can be null if SetMoves runs before Start.
        if (savedTens != null)
        {
            savedTens.Clear();
        }

    }

    public void StartUpdateMovesAnim(int actualMoves)
    {
        int number = actualMoves - currentMoves;

        if (number <= 0)
        {
            return;
        }

        // If the ones track still has a queued entry, new transitions are appended behind it
        // rather than replacing the current one.
        bool currAnimating = onesSpine.AnimationState.GetCurrent(0).Next != null;

        int ones = currentMoves % 10;
        currentMoves = actualMoves;

        for (int i = 0; i < number; i++)
        {
            // Each step is named "from_to", such as 7_8 or 9_0.
            int onesAfter = ((ones + 1) % 10);
            string animName = ones + "_" + onesAfter;
            if (animName == "9_0")
            {
                savedTens.Enqueue(currentMoves / 10);

            }

            // Only the first step may replace the current animation; later steps queue behind it.
            if (i == 0 && !currAnimating)
            {
                StartOnesSkeletonAnimaiton(animName, false);
            }
            else
            {
                AddOnesSkeletonAnimaiton(animName, false);
            }
            ones = onesAfter;
        }
    }

    private void OnAnimStart(TrackEntry entry)
    {
        string animName = entry.Animation.name;
        if (animName == "9_0")
        {
            int before = savedTens.Dequeue();
            string after = before.ToString();
            // Tens transitions are named "before-1_before", with "x" for a blank tens digit. Going
            // from 9 to 10 enqueues 1 and plays x_1; going from 19 to 20 plays 1_2.
            string target = (before - 1) == 0 ? "x" : (before - 1).ToString();
            string anim = target + "_" + after;
            StartTensSkeletonAnimation(anim, false);

            // A hidden tens skeleton is advanced through Update and LateUpdate before activation,
            // so its first visible frame shows the new pose.
            if (!tensSpine.gameObject.activeSelf)
            {
                tensSpine.Update();
                tensSpine.LateUpdate();
                tensSpine.gameObject.SetActive(true);
            }
        }
    }

    private void StartOnesSkeletonAnimaiton(string name, bool loop)
    {
        onesSpine.AnimationState.SetAnimation(0, name, loop);
    }

    private void StartTensSkeletonAnimation(string name, bool loop)
    {
        tensSpine.AnimationState.SetAnimation(0, name, loop);
    }

    private void AddOnesSkeletonAnimaiton(string name, bool loop, float delay = 0.0f)
    {
        onesSpine.AnimationState.AddAnimation(0, name, loop, delay);
    }
}
