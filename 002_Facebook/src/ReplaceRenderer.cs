/*
 * Animates a replace booster: a trowel picks up the jewel at i1, flies along an arc to i2 and
 * sends that jewel to i2's cell while i2's jewel moves into the trowel. It then flies back and
 * drops that jewel at i1. Only transforms, parents and sorting orders change; the board's cells
 * are read throughout, so Cells[i1].Jewel and Cells[i2].Jewel must keep naming the same jewels
 * until the coroutine ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;
using Puzzle;

//Replace Booster Behaviour
[RequireComponent(typeof(Animator))]
public class ReplaceRenderer : MonoBehaviour
{
	[SerializeField] private Animator m_animator;
	[SerializeField] private Transform m_jewel;
	[SerializeField] private SpriteRenderer m_trowel;
	/// <summary>
	/// m_speed sets the trowel's flight time; m_speedFrom and m_speedOn set the jewel moves out of
	/// and into the holder.
	/// </summary>
	[SerializeField] private float m_speed = 400;
	[SerializeField] private float m_speedFrom = 400;
	[SerializeField] private float m_speedOn = 400;

	public IEnumerator StartReplace(Index2D i1, Index2D i2)
	{
		MusicManager.Inst.PlayOneShot( ChuzzleSoundType.BonusReplaceBegin );

		var board	= GameManager.Inst.Board;
		var t		= transform;
		
		var jewelStartLocalPosition = m_jewel.localPosition;

		gameObject.SetActive(true);
		StartCoroutine(DebugLocalScale(m_trowel.transform));
		yield return null;
		SetRenderOder(board.Data.Cells[i1].Jewel, m_trowel.sortingOrder + 1);
		
		// Places the trowel so that the holder m_jewel sits on cell i1 before the jewel is
		// parented to it.
		t.position = board.Data.Cells[i1].Position - m_jewel.localPosition;

		board.Data.Cells[i1].Jewel.Transform.SetParent(m_jewel);
		board.Data.Cells[i1].Jewel.Transform.position = m_jewel.position;
		
		yield return new WaitForSeconds(1.467f);


		m_animator.SetTrigger("fly");

		Vector3 startPos, endPos, offset;
		startPos = t.position;
		endPos = board.Data.Cells[i2].Position - m_jewel.localPosition * 1.2f;

		// The arc bends down when flying downward and up otherwise, with a random height of 170 to
		// 399 units.
		offset = (startPos.y > endPos.y ? Vector3.down : Vector3.up) * Random.Range(170, 400);

		float distToTarget = Vector3.Distance(startPos, endPos);
		// Flight time is distance over m_speed, kept within 0.3 to 0.8 seconds: at speed 400, 300
		// units take 0.75 s and 60 units are raised to 0.3 s.
		float timeToMove = Mathf.Clamp(distToTarget / m_speed, 0.3f, 0.8f);

		// Short flights get a smaller arc: the factor dist / 34 reaches 1 at 34 units, so a
		// 17-unit flight keeps half the offset.
		offset *= Mathf.Clamp01(distToTarget / 170f * 5f);

		var timer = 0f;

		while (timeToMove > timer)
		{
			yield return null;
			timer += Time.deltaTime;
			var perc = timer / timeToMove;

			t.position = Vector3.Lerp(startPos, endPos, perc);
			// The sine of (T - t) / T · π is zero at both ends and peaks at mid-flight, so the
			// trowel leaves and lands on the straight-line points.
			t.position += offset * Mathf.Sin(Mathf.Clamp01((timeToMove - timer) / timeToMove) * Mathf.PI);
		}
		
		// Jewel i1 leaves first and jewel i2 follows 0.25 s later; both coroutines are then
		// awaited, so the flight back starts only after both moves end.
		var list = new List<Coroutine>();
		list.Add(StartCoroutine(MoveFrom(m_jewel.position, board.Data.Cells[i2].Position, board.Data.Cells[i1].Jewel.Transform)));
		MusicManager.Inst.PlayOneShot( ChuzzleSoundType.BonusReplaceMiddle );
		yield return new WaitForSeconds(0.25f);
		list.Add(StartCoroutine(MoveOn(board.Data.Cells[i2].Position, m_jewel.position, board.Data.Cells[i2].Jewel.Transform)));
		
		SetRenderOder(board.Data.Cells[i1].Jewel, 5);
		SetRenderOder(board.Data.Cells[i2].Jewel, m_trowel.sortingOrder + 1);

		foreach (var c in list)
		{
			yield return c;
		}		
		

		SetRenderOder(board.Data.Cells[i1].Jewel, 4);

		m_animator.SetTrigger("fly");
		startPos = t.position;
		endPos = board.Data.Cells[i1].Position - m_jewel.localPosition;
		offset = (startPos.y > endPos.y ? Vector3.down : Vector3.up) * Random.Range(170, 400);
		distToTarget = Vector3.Distance(startPos, endPos);
		// The return arc scales by dist / 1700 instead, so it reaches full height only at 1700
		// units.
		offset *= Mathf.Clamp01(distToTarget / 1700f);
		timeToMove = Mathf.Clamp(distToTarget / m_speed, 0.3f, 0.8f);
		timer = 0f;
		while (timeToMove > timer)
		{
			yield return null;
			timer += Time.deltaTime;
			var perc = timer / timeToMove;

			t.position = Vector3.Lerp(startPos, endPos, perc);
			t.position += offset * Mathf.Sin(Mathf.Clamp01((timeToMove - timer) / timeToMove) * Mathf.PI);
		}

		StartCoroutine(MoveFrom(m_jewel.position, board.Data.Cells[i1].Position, board.Data.Cells[i2].Jewel.Transform));

		// Captures the current transition hash before the trigger and waits until it changes, that
		// is, until the animator is in a different transition.
		var startTransitionHash = m_animator.GetAnimatorTransitionInfo(0).nameHash;
		m_animator.SetTrigger("end");
		MusicManager.Inst.PlayOneShot( ChuzzleSoundType.BonusReplaceEnd );
		while (startTransitionHash == m_animator.GetAnimatorTransitionInfo(0).nameHash)
		{
			yield return null;
		}

		yield return new WaitForSeconds(1);
		
		SetRenderOder(board.Data.Cells[i2].Jewel, 4);
		
		// Both jewels go back under the spawner once the drop at i1 has had an extra second to
		// run.
		board.Data.Cells[i1].Jewel.Transform.SetParent(board.Data.Spawner.Transform);
		board.Data.Cells[i2].Jewel.Transform.SetParent(board.Data.Spawner.Transform);

		yield return new WaitForSeconds(0.667f);
		// Restores the holder offset for the next use before the renderer hides itself.
		m_jewel.localPosition = jewelStartLocalPosition;
		gameObject.SetActive(false);

		yield return null;
		
	}

	/// <summary>
	/// Moves t over distance / m_speedFrom seconds with a 200-unit upward arc, stops within 5 units
	/// of endPos and reparents t to the board; if it starts that close it only reparents.
	/// </summary>
	IEnumerator MoveFrom(Vector3 startPos, Vector3 endPos, Transform t)
	{
		var offset = Vector3.up * 200;
		var distToTarget = Vector3.Distance(startPos, endPos);
		var timeToMove = distToTarget / m_speedFrom;
		var timer = 0f;
		while (distToTarget > 5f)
		{
			yield return null;
			timer += Time.deltaTime;
			var perc = timer / timeToMove;

			t.position = Vector3.Lerp(startPos, endPos, perc);
			t.position += offset * Mathf.Sin(Mathf.Clamp01((timeToMove - timer) / timeToMove) * Mathf.PI);
			distToTarget = Vector3.Distance(t.position, endPos);
		}
		t.SetParent(GameManager.Inst.Board.Transform);
	}

	/// <summary>
	/// Same motion with a 100-unit arc and m_speedOn, then parents t to the holder so it travels
	/// with the trowel.
	/// </summary>
	IEnumerator MoveOn(Vector3 startPos, Vector3 endPos, Transform t)
	{
		var offset = Vector3.up * 100;
		var distToTarget = Vector3.Distance(startPos, endPos);
		var timeToMove = distToTarget / m_speedOn;
		var timer = 0f;
		while (distToTarget > 5f)
		{
			yield return null;
			timer += Time.deltaTime;
			var perc = timer / timeToMove;

			t.position = Vector3.Lerp(startPos, endPos, perc);
			t.position += offset * Mathf.Sin(Mathf.Clamp01((timeToMove - timer) / timeToMove) * Mathf.PI);
			distToTarget = Vector3.Distance(t.position, endPos);
		}
		t.SetParent(m_jewel);
	}

	/// <summary>
	/// Resets the trowel's scale to 0.7 every frame; the loop never ends by itself and only stops
	/// when its coroutine is stopped, for example when this object is deactivated.
	/// </summary>
	IEnumerator DebugLocalScale(Transform t)
	{
		while (true)
		{
			yield return null;
			t.localScale = Vector3.one * 0.7f;
		}
	}	
	
	/// <summary>
	/// Sets the jewel sprite and every active child SpriteRenderer to order i; the shadow is set
	/// last to i - 1, so it stays just below even if it is one of the children.
	/// </summary>
	private void SetRenderOder(JewelRenderer jr, int i)
	{
		if (jr.Sprite != null)
		{
			jr.Sprite.sortingOrder	= i;
		}
		foreach (var spr in jr.GetComponentsInChildren<SpriteRenderer>())
		{
			spr.sortingOrder	= i;
		}
		
		if (jr.Shadow != null)
		{
			jr.Shadow.sortingOrder	= i - 1;
		}
	}
}
