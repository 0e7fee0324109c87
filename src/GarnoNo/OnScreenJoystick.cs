/*
 * Implements a floating on-screen stick driven by the primary mouse button or touch. A press moves
 * both base and head to the pointer. While the stick is held, each Update turns the pointer offset
 * into Horizontal and Vertical values of length up to one, dragging the base along when the
 * pointer goes far out. On release the raw values drop to zero at once, while Horizontal and
 * Vertical ease back to zero. Both images show only while the stick is held.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GarnoNo
{
public class OnScreenJoystick:MonoBehaviour
{
	public Image JoystickHead;
	public Vector2 StartPosition;

	public bool IsJoystickEnabled = true;
	public bool IsJoystickActive;

	public float MovementRange = 50f;
	[Range(1.0f, 5.0f)]
	public float JoystickFollowRate = 1.5f;
	public Vector2 LastReading = Vector2.zero;
	public float SmoothingSpeed = 1f;

	public bool IsSmoothing;

	public float HorizontalRaw;
	public float VerticalRaw;

	public float Horizontal;
	public float Vertical;

	private RectTransform _rt;

	private RectTransform rt
	{
		get
		{
			if (_rt == null)
			{
				_rt = GetComponent<RectTransform>();
			}
			return _rt;
		}
	}

	void Start()
	{
	}

	void Update()
	{
		if(IsJoystickEnabled){
			ProcessJoystick();
		}
	}

	void ProcessJoystick()
	{
		if (Input.GetMouseButtonDown (0))
		{
			IsJoystickActive = true;
			HandleInput();

		}

		// On release the last direction is saved so HandleSmoothing can fade it instead of
		// snapping to zero.
		if (!Input.GetMouseButton(0) && IsJoystickActive)
		{
			IsJoystickActive = false;
			IsSmoothing = true;
			LastReading = new Vector2(HorizontalRaw, VerticalRaw);
			HorizontalRaw = VerticalRaw = 0;
		}

		if (IsJoystickActive)
		{
			HandleJoystickHead();
		}
		else
		{
			HandleSmoothing();
		}

		Image img = GetComponent<Image>();
		JoystickHead.enabled = IsJoystickActive;
		img.enabled = IsJoystickActive;

	}

	void HandleSmoothing()
	{
		if (IsSmoothing)
		{
			// Each frame moves a fixed fraction of the way toward zero, so the decay slows as it
			// nears zero. Below 0.01 on both axes it snaps to zero and stops.
			LastReading = Vector2.Lerp(LastReading, Vector2.zero, TimeManager.PlayerDeltaTime * SmoothingSpeed);
			if (Mathf.Abs(LastReading.x) < 0.01f && Mathf.Abs(LastReading.y) < 0.01f)
			{
				IsSmoothing = false;
				LastReading = Vector2.zero;
			}
			Horizontal = LastReading.x;
			Vertical = LastReading.y;
		}
	}



	void HandleJoystickHead()
	{

		float sqrMovementRange = MovementRange * MovementRange;
		Vector2 mousePos = Input.mousePosition.xy();
		Vector2 dif = mousePos - StartPosition;

		Vector2 directionDif = dif.normalized;

		// Example with MovementRange 50 and follow rate 1.5: a pointer 100 away exceeds 75, so the
		// base moves 25 toward it, the head sits 50 out and the output is a unit vector. A pointer
		// 30 away gives an output of length 0.6.
		if (dif.sqrMagnitude > sqrMovementRange)
		{
			if (dif.sqrMagnitude > sqrMovementRange * JoystickFollowRate * JoystickFollowRate)
			{
				Vector2 movement = directionDif * (dif.magnitude - MovementRange * JoystickFollowRate);
				rt.position = rt.position + movement.xy0();
				StartPosition = rt.position;
			}

			dif = directionDif * MovementRange;

		}
		else
		{
			directionDif = directionDif * (dif.magnitude / MovementRange);
		}

		HorizontalRaw = Horizontal = directionDif.x;
		VerticalRaw = Vertical = directionDif.y;

		JoystickHead.transform.localPosition = dif;
	}



	private void HandleInput()
	{
		Vector2 target = Input.mousePosition;
		JoystickHead.transform.position = target;
		rt.position = target;
		StartPosition = target;
	}
}
}
