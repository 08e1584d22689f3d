/*
 * Reports a click to DeviceCtrl, naming the clicked object by its GameObject name.
 */
using UnityEngine;

public class Interaction : MonoBehaviour 
{
	public void OnClickHandler() {
		string name = gameObject.name;
		
		DeviceCtrl.I.Interaction(name);
	}
}
