/*
 * Pulls the pupils toward the mouse while the shared static Active flag is set and the left button
 * is held. On release they ease back to their starting local position over 0.2 s.
 */
using UnityEngine;

public class Pupils : MonoBehaviour {
	public static bool Active=false;
	Vector2 startLocalPosition;

	float differenceYFactor;

	void Start () {
		startLocalPosition = transform.localPosition;
	}

	void BackToStartPosition(){
		iTween.MoveTo (gameObject, iTween.Hash ("position", (Vector3)startLocalPosition, "time", 0.2f, "islocal", true));
	}

	void StopBackToStartPosition() {
		iTween.Stop (gameObject);
	}

	void Update () {	
		// The release check runs first. It clears Active for every instance, so dragging stops
		// until something sets the flag again.
		if (Input.GetKeyUp (KeyCode.Mouse0)) {
			BackToStartPosition ();	
			Active = false;
		}

		if (Active) {
			if (Input.GetKeyDown (KeyCode.Mouse0)) {
				// On press, stops the return tween so that it does not fight Move.
				StopBackToStartPosition ();
			}
			else if (Input.GetKey (KeyCode.Mouse0)) {
				Move ();
			}
		}	
	}
	
	void Move(){
		// The start position is converted to world space each frame, so it follows any movement of
		// the parent.
		Vector2 pos = transform.parent.TransformPoint (startLocalPosition);
		var mouseDiff = new Vector2 (Input.mousePosition.x, Input.mousePosition.y) - pos;
		// Downward offsets are scaled by 0.06 and clamped at -430, so the pupils move at most 25.8
		// down. Upward offsets use 0.02 and horizontal ones 0.033. A mouse 300 right and 100 above
		// gives a target offset of (9.9, 2).
		if (mouseDiff.y < 0) {
			differenceYFactor = 0.06f;
			mouseDiff.y = Mathf.Max (mouseDiff.y, -430f);
		} else {
			differenceYFactor = 0.02f;
		}
		var to =  pos + new Vector2 (mouseDiff.x * 0.033f, mouseDiff.y * differenceYFactor);
		// With a factor of 15 × deltaTime, at 60 fps each frame closes a quarter of the remaining
		// gap.
		transform.position = Vector2.Lerp (transform.position, to , 15f*Time.deltaTime);
	}
}
