/*
 * Loops the shine of two star images. After a delay of the given number of frames, each cycle sets
 * the images' alpha to 1 minus the sine of progress times pi, so they fade from opaque to clear
 * and back again, then pause for a random 0.9 to 1.7 seconds. StartShine stops any loop already
 * running before starting a new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FairBookStarItem : MonoBehaviour {
	[SerializeField] private Image m_shineImageFirst;
	[SerializeField] private Image m_shineImageSecond;
	[SerializeField] private float m_duration = 2.5f;

	private Coroutine m_shine;

	public void StartShine(int i) {
		if (m_shine != null) {
			StopCoroutine(m_shine);
		}
		m_shine = StartCoroutine(StartShineAnimation(i));
	}

	private IEnumerator StartShineAnimation(int i) {
		// Waiting i frames offsets each star's cycle from the others.
		for (int j = 0; j < i; ++j) {
			yield return null;
		}
		while (true) {
			float timer = 0;

			// Звёзды
			while (timer < m_duration) {
				var color = m_shineImageFirst.color;
				timer += Time.deltaTime;
				color.a = 1f - Mathf.Sin((timer / m_duration) * Mathf.PI);
				m_shineImageFirst.color = color;
				color = m_shineImageSecond.color;
				timer += Time.deltaTime;
				color.a = 1f - Mathf.Sin((timer / m_duration) * Mathf.PI);
				m_shineImageSecond.color = color;
				yield return null;
			}
			yield return new WaitForSeconds(Random.Range(0.9f, 1.7f));
		}
	}
}
