/*
 * Holds the curve and duration, both set in the inspector, that Part.Move uses to slide windows in
 * and out.
 */
using UnityEngine;
using UserData.Settings;

public class InterfaceCurves : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve m_curve;

	[SerializeField]
	private float m_time = 0.45f;

	public AnimationCurve AppearCurve
	{
		get
		{
			return this.m_curve;
		}
	}

	public float Time
	{
		get
		{
			return this.m_time;
		}
	}
}
