using UnityEngine;

public static class TLog
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }
}
