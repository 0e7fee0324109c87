/*
 * Plays this object's AudioSource every RepeatRate seconds in an endless coroutine, the first play
 * coming after one delay.
 */
using UnityEngine;
using System.Collections;

public class AudioTester : MonoBehaviour
{
	public float RepeatRate;

	void Start ()
	{
		StartCoroutine( TestSound());	
	}
	

	IEnumerator TestSound()
	{
		while (true)
		{
			yield return new WaitForSeconds( RepeatRate);
			GetComponent<AudioSource>().Play();
		}
	}

}
