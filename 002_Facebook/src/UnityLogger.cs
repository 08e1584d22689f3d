using Network.Core.Logger;
using UnityEngine;

/// <summary>
/// Sends the network layer's log lines to the Unity console.
/// </summary>
public class UnityLogger : INetworkLogger
{
    public void Log(string message)
    {
        Debug.Log(message);
    }

    public void LogInfo(string message)
    {
        Debug.Log(message);
    }

    public void LogError(string message)
    {
        Debug.LogError(message);
    }

    public void LogWarning(string message)
    {
        Debug.LogWarning(message);
    }
}
