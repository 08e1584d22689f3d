/*
 * Base classes for booster renderers: Activate starts the subclass's ActivateInternal coroutine
 * and waits for it. SetBehaviour stores the booster cell, and the generic subclass also casts it
 * to T for typed access through Behaviour.
 */
using System.Collections;
using Core;
using System.Collections.Generic;
using Puzzle;
using UnityEngine;

public abstract class BoosterRenderer : Bundle
{
	protected IBoosterCell m_behaviourBase;
	
	public IEnumerator Activate(Index2D index, Board board, List<Index2D> toDestroy)
	{
		yield return StartCoroutine(ActivateInternal(index, board, toDestroy));
	}

	protected abstract IEnumerator ActivateInternal(Index2D index, Board board, List<Index2D> toDestroy);
	
	public virtual void SetBehaviour(IBoosterCell behaviour)
	{
		m_behaviourBase = behaviour;
	}
}

public abstract class BoosterBehaviour<T> : BoosterRenderer 
	where T : IBoosterCell
{
	protected T m_behaviour =  default(T);
	
	public T Behaviour{get { return m_behaviour;}}

	public override void SetBehaviour(IBoosterCell behaviour)
	{
		base.SetBehaviour(behaviour);
		// The cast throws if the behaviour passed in is not a T.
		m_behaviour = (T)m_behaviourBase;
	}
}
