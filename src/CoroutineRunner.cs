using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for objects that are not behaviours, on the persistent GameRoot object.
/// </summary>
public class CoroutineRunner : MonoBehaviour
{
	public Coroutine Run(IEnumerator routine)
	{
		return StartCoroutine(routine);
	}
}
