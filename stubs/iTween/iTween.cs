// Stand-in for the iTween animation library: nothing is drawn here, so a tween applies its end value at
// once and then calls its "oncomplete" method by name, as iTween does when the tween ends.
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInOutSine, easeInElastic, easeOutBounce, easeInQuart }

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashTable = new Hashtable(args.Length / 2);
        // A lone last argument is dropped here; iTween's Hash logs an error for an odd count and
        // returns null.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hashTable[args[i]] = args[i + 1];
        }
        return hashTable;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Vector3 end;
        if (args.Contains("path"))
        {
            Vector3[] path = (Vector3[])args["path"];
            end = path[path.Length - 1];
        }
        else
        {
            end = (Vector3)args["position"];
        }

        if (IsLocal(args))
            target.transform.localPosition = end;
        else
            target.transform.position = end;

        Complete(target, args);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        target.transform.localEulerAngles = (Vector3)args["rotation"];
        Complete(target, args);
    }

    // RotateBy amounts are whole turns.
    public static void RotateBy(GameObject target, Hashtable args)
    {
        target.transform.Rotate(Amount(args, "x") * 360f, Amount(args, "y") * 360f, Amount(args, "z") * 360f);
        Complete(target, args);
    }

    private static float Amount(Hashtable args, string axis)
    {
        return args.Contains(axis) ? System.Convert.ToSingle(args[axis]) : 0f;
    }

    private static bool IsLocal(Hashtable args)
    {
        return args.Contains("islocal") && (bool)args["islocal"];
    }

    private static void Complete(GameObject target, Hashtable args)
    {
        string method = args["oncomplete"] as string;
        if (method == null)
        {
            return;
        }
        GameObject receiver = args["oncompletetarget"] as GameObject ?? target;
        object param = args["oncompleteparams"];

        foreach (MonoBehaviour component in receiver.GetComponentsInChildren<MonoBehaviour>(true))
        {
            if (component.gameObject != receiver)
            {
                continue;
            }
            MethodInfo info = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
            {
                info.Invoke(component, info.GetParameters().Length == 0 ? null : new object[] { param });
            }
        }
    }
}
