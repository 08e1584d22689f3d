/*
 * Button handler that logs the press and calls MainManager.Inst.SetGlobalToLoad.
 */
using UnityEngine;

public class ToGlobalMapBtn : MonoBehaviour 
{	
	public void GoGlobal()
	{
		Debug.Log("On Global Press");
		MainManager.Inst.SetGlobalToLoad();
	}
}
