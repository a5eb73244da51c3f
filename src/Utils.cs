/*
 * A coroutine helper that waits until delay seconds of scaled frame time have passed, then runs
 * action once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Utils
{
    public static IEnumerator DelayRoutine(float delay, System.Action action)
    {
        // A zero or negative delay runs the action immediately.
        while(delay > 0)
        {
            delay -= Time.deltaTime;
            yield return null;
        }
        action();
    }
}
