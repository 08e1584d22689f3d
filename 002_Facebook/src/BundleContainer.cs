using System.Collections.Generic;
using Core.Serialization;
using UnityEngine;

/// <summary>
/// The list of every bundle the game can load, read once from the text asset "Bundles" in
/// Resources.
/// </summary>
public class BundleContainer
{
    private const string ResourcePath = "Bundles";

    private static BundleContainer s_inst;

    public static BundleContainer Inst
    {
        get
        {
            if (s_inst == null)
            {
                s_inst = Load();
            }
            return s_inst;
        }
    }

    public List<BundleData> Bundles { get; set; }

    public BundleContainer()
    {
        Bundles = new List<BundleData>();
    }

    /// <summary>
    /// A missing or unreadable list is logged and gives an empty container.
    /// </summary>
    private static BundleContainer Load()
    {
        TextAsset asset = Resources.Load<TextAsset>(ResourcePath);
        BundleContainer container = (asset != null) ? Serializer.Deserialize<BundleContainer>(asset.text) : null;
        if (container == null)
        {
            Debug.LogError("Bundle list '" + ResourcePath + "' not found or not readable.");
            container = new BundleContainer();
        }
        return container;
    }
}
