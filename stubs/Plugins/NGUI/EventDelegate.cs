// Stand-in for NGUI's EventDelegate: a callback kept in a button's (or other widget's) list and run when it fires.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback mCallback;
    public bool oneShot;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public bool Execute()
    {
        if (mCallback == null) return false;
        mCallback();
        return true;
    }

    // Runs every delegate of the list in order; one-shot delegates are removed once run.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (var del in list.ToArray())
        {
            if (del == null || !list.Contains(del)) continue;
            // Removed before it runs; NGUI removes one-shots after they run.
            if (del.oneShot) list.Remove(del);
            del.Execute();
        }
    }

    public static void Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return;
        list.Clear();
        list.Add(new EventDelegate(callback));
    }
}
