/*
 * Each frame, after the other updates, snaps this object onto target's position plus offset.
 */
using UnityEngine;
using DG.Tweening;

public class GameObjectTracker : MonoBehaviour 
{
	public GameObject target;

	public Vector3 offset;

	void LateUpdate () 
	{
		this.transform.position = target.transform.position + offset;
	}
}
