/*
 * Empty behaviour whose Update does nothing on each frame.
 */
using UnityEngine;
using System;

[Serializable]
public class SingleGameEnd : MonoBehaviour
{
	public virtual void Update()
	{
	}
}
