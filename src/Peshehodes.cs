/*
 * Spawns and culls characters around the main camera, using this object's children as spawn marks.
 * Every intr seconds, starting at a random phase, if fewer than limit are tracked it spawns one
 * random prefab at the first mark between dist/2 and dist from the camera and in front of it, with
 * no rigidbody-rooted collider within 3 units and ground within 3 units below. Otherwise it drops
 * destroyed entries and destroys tracked characters behind the camera or beyond dist, keeping
 * those without ThirdPersonCharacter.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.Characters.ThirdPerson;

public class Peshehodes : MonoBehaviour {
	public Transform[] chars_prefs;

	Transform[] marks;
	List<Transform> chars;

	Transform target;
	float t1 = 0;
	int limit = 5;	// сколько оживлено
	float dist = 40;
	float intr = 1.3f;

	void Start () {
		// The random start spreads the first tick of several spawners across frames.
		t1 = intr * Random.value;

		chars = new List<Transform>();

		target = Camera.main.transform;

		marks = new Transform[transform.childCount];
		for (int i = 0; i < transform.childCount; i++) {
			marks[i] = transform.GetChild(i);
			// Removing the Renderer hides the marks while keeping their positions and rotations.
			Destroy(marks[i].GetComponent<Renderer>());
		}

	}
	
	void Update() {

		t1 += Time.deltaTime;

		if (t1 < intr) { return; }
		t1 = 0;

		if (chars.Count < limit)
			foreach (Transform mm in marks)
				if (Vector3.Distance (mm.position, target.position) < dist && Vector3.Distance (mm.position, target.position) > dist / 2
					&& InfiniteCameraCanSeePoint (Camera.main, mm.position)) {
					// если нет препятствия
					bool is_obstacle = false;
					foreach (var c in Physics.OverlapSphere (mm.position, 3))
						if (c.transform.root.GetComponent<Rigidbody> ())
							is_obstacle = true;

					RaycastHit hit;
					if (!is_obstacle && Physics.Raycast (mm.position, -Vector3.up, out hit, 3)) {
						chars.Add (Instantiate (chars_prefs [Random.Range (0, chars_prefs.Length)], hit.point, mm.rotation));
						// Returning allows at most one spawn per tick and skips the cull loop on
						// that tick.
						return;
					}
				}
				
		for (int i = 0; i < chars.Count; i++) {
			// Stepping i back after RemoveAt keeps the element that slid into slot i from being
			// skipped.
			if (chars[i] == null) { chars.RemoveAt (i); i--; continue; }
			if (InfiniteCameraCanSeePoint (Camera.main, chars[i].position) && Vector3.Distance (chars[i].position, target.position) <= dist ) { continue; }
			// отдаленные

			if (chars[i].GetComponent<ThirdPersonCharacter>() == null) { continue; }	// прокаченные не удаляем
			if (chars[i] != null) { Destroy (chars[i].gameObject); }
			chars.RemoveAt (i); i--; continue;
		}
	
	}

	bool InfiniteCameraCanSeePoint(Camera camera, Vector3 point){
		// Only depth is tested, so any point in front of the camera counts as seen, even when it
		// is outside the screen edges.
		return camera.WorldToViewportPoint (point).z > 0;
	}
}
