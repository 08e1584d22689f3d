using System;
using Core.Utility;
using UnityEngine;

/// <summary>
/// Reports the screen orientation read off the screen's aspect: wider than tall is landscape, so a
/// square screen counts as portrait, as Board.OnChangeOrientation decides.
/// </summary>
public class OrientationChangeNotifier
{
    public event Action<ScreenOrientation> OrientationChanged;

    private ScreenOrientation? m_orientation;

    /// <summary>
    /// Takes the current orientation and reports it once, so listeners lay out for it.
    /// </summary>
    public void Initialize()
    {
        m_orientation = Current();
        ActionUtility.SafeInvoke(OrientationChanged, m_orientation.Value);
    }

    /// <summary>
    /// Reports only a change since the last reading.
    /// </summary>
    public void CheckOrientation()
    {
        ScreenOrientation orientation = Current();
        if (orientation != m_orientation)
        {
            m_orientation = orientation;
            ActionUtility.SafeInvoke(OrientationChanged, orientation);
        }
    }

    private static ScreenOrientation Current()
    {
        return (float)Screen.width / Screen.height > 1 ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
    }
}
