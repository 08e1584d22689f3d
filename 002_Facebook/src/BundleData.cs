using System.Collections.Generic;

/// <summary>
/// One entry of the bundle list: the prefab's guid, its "resources/…" path, the FullName of its
/// root component type, the modes it may be loaded in and whether a mode start preloads it.
/// </summary>
public class BundleData
{
    public string Guid { get; set; }

    public string Name { get; set; }

    public string Type { get; set; }

    public List<Bundle.Mode> BundleModes { get; set; }

    public bool Preload { get; set; }

    public BundleData()
    {
        BundleModes = new List<Bundle.Mode>();
    }
}
