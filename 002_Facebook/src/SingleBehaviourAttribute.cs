using System;

/// <summary>
/// Tells SingleBehaviour how to create the instance when the scene holds none: the Resources path
/// of its prefab, and whether the created object survives scene loads.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class SingleBehaviourAttribute : Attribute
{
    public SingleBehaviourAttribute(string resourcePath, bool dontDestroyOnLoad)
    {
        ResourcePath = resourcePath;
        DontDestroyOnLoad = dontDestroyOnLoad;
    }

    public string ResourcePath { get; private set; }

    public bool DontDestroyOnLoad { get; private set; }
}
