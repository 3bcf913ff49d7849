/*
 * Schedules a callback on a System.Timers.Timer through OblalinTimer, either repeating
 * (SetInterval) or once (SetTimeout). Each call captures the shared CurrentViewIndex, and when the
 * timer fires the callback is skipped with a warning if that index has since changed or is 0.
 * Changing CurrentViewIndex therefore cancels callbacks that were scheduled earlier.
 */
using System;
using System.Timers;
using UnityEngine;

public static class EasyTimer {
    public static int CurrentViewIndex;
    public static IDisposable SetInterval(Action method, int delayInMilliseconds, bool enableViewCheck = true) {
        // A zero delay runs the method at once on the calling thread and returns null. Callers
        // must check for null before they dispose the handle.
        if (delayInMilliseconds == 0) {
            method();
            return null;
        }
        var viewIndexAtStart = CurrentViewIndex;
        var t = new OblalinTimer(delayInMilliseconds);

        t.addListener(() => {
            
            if (enableViewCheck) {
                // After the view changes, each later interval tick only logs and returns. The
                // timer keeps running until the returned handle is disposed.
                if (viewIndexAtStart != CurrentViewIndex || CurrentViewIndex == 0) {
                    Utils.trace("[WARNING] EasyTimer wants to call function on old view");
                    return;
                }
            }
			
            method();
        }, false);
        
        t.Start();
        // The handle is the underlying System.Timers.Timer, so its Elapsed callbacks run on a
        // thread-pool thread.
        return t.getTimer();
    }

    public static IDisposable SetTimeout(Action method, int delayInMilliseconds, bool enableViewCheck = true) {
        if (delayInMilliseconds == 0) {
            method();
            return null;
        }
        var viewIndexAtStart = CurrentViewIndex;
        var t = new OblalinTimer(delayInMilliseconds);

        t.addListener(() => {

            if (enableViewCheck) {
                if (viewIndexAtStart != CurrentViewIndex || CurrentViewIndex == 0) {
                    Utils.trace("[WARNING] EasyTimer wants to call function on old view");
                    return;
                }
            }
            
            method();
        }, true);

        t.Start();
        return t.getTimer();
    }

}
