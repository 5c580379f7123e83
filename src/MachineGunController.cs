/*
 * Fires a hitscan machine gun from this transform, run each frame by SpineRotate's LateUpdate
 * through AfterSpineRotate rather than by its own Update. The root Animator's "KickHand" bool
 * turns firing on and off, which starts or stops the detached tracer particle system. While on,
 * every intr seconds it plays the shot sound, flashes the fire object briefly and casts a forward
 * ray that damages and pushes what it hits, spawning blood or sparks. SearchTarget runs separately
 * once per second and picks the nearest character in front, which SpineRotate reads to aim.
 */
using UnityEngine;

public class MachineGunController : MonoBehaviour {
	/// <summary>
	/// Seconds between shots; Start also sets the tracer emission from it, so 0.1 gives 10
	/// particles per second, one per shot.
	/// </summary>
	float intr = 0.1f;
	public Transform fire;
	public Transform sparks;
	public Transform blood;
	public Transform blood_stream;

	float t1;
	AudioSource aud;
	Animator antr;
	bool is_on;
	ParticleSystem trasser;
	Vector3 trasserLocalPos;
	Quaternion trasserLocalRot;
	public Transform target;

	void Start() {
		antr = transform.root.GetComponent<Animator>();
		aud = GetComponent<AudioSource>();
		trasser = GetComponentInChildren<ParticleSystem>();

		trasserLocalPos = trasser.transform.localPosition;
		trasserLocalRot = trasser.transform.localRotation;
		// Unparenting keeps tracers that were already emitted from moving with the gun; the saved
		// local pose is reapplied by hand in AfterSpineRotate every frame.
		trasser.transform.SetParent (null);
		trasser.emissionRate = 1 / intr;

		// искать реже чем стрелять
		InvokeRepeating ("SearchTarget", 1, 1);
	}

	void SearchTarget() {
		target = null;
		foreach (var cl in CharLife.allChars) {
			// Normalized z above 0.7 in root space keeps only characters within about 46 degrees
			// of the root's forward direction.
			if (transform.root.InverseTransformPoint (cl.transform.position).normalized.z > 0.7f) {
				if (target == null) {
					// Index 1 takes the second Rigidbody under the character, so a character with
					// fewer than two throws here.
					target = cl.GetComponentsInChildren<Rigidbody>()[1].transform;
				} else if (Vector3.Distance (cl.transform.position, transform.position) < Vector3.Distance (target.position, transform.position)) {
					target = cl.GetComponentsInChildren<Rigidbody>()[1].transform;
				}
			}
		}
	}


	// из-за трассеров приходится перенести в LateUpdate спайна, чтобы позиция корректно обновлялась
	public void AfterSpineRotate() {
		trasser.transform.position 	= transform.TransformPoint(trasserLocalPos);
		trasser.transform.rotation	= transform.rotation * trasserLocalRot;

		// Switch acts only when the bool changes, so the tracer is not restarted every frame.
		if (antr.isInitialized) { Switch(antr.GetBool("KickHand")); }

		if (!is_on) { return; }

		t1 += Time.deltaTime;
		if (t1 > intr) {
			// Resetting to 0 instead of subtracting intr drops the leftover time, so shots come
			// slightly less often than every intr seconds.
			t1 = 0;

			aud.Stop();
			aud.Play();

			fire.gameObject.SetActive(true);
			Invoke ("FireOff", intr/2);

			Transform obj = null;

			RaycastHit[] hitArr = new RaycastHit[100];
			Vector3 start = transform.position;

			// for velocity
			if (transform.root.GetComponent<Rigidbody>()) {
				// The start moves ahead by speed/5; at 20 units/s the ray begins 4 units along the
				// barrel.
				start += transform.forward * transform.root.GetComponent<Rigidbody>().velocity.magnitude / 5f;
			}

			Debug.DrawRay (start, transform.forward * 100);
			var num = Physics.RaycastNonAlloc (start, transform.forward, hitArr, 100);
			// Every returned hit is processed, so one shot affects each object along the 100-unit
			// ray, not only the nearest.
			for (int i = 0; i < num && i < 100; i++) {
				RaycastHit hit = hitArr[i];
				if (hit.transform.root.GetInstanceID() == transform.root.GetInstanceID()) { continue; }	// свои не в счет

				if (hit.rigidbody != null) {
					if (hit.transform.root.GetComponent<CharLife>()) {
						hit.transform.root.GetComponent<CharLife>().SetDamage(10);
						obj = Instantiate (blood, hit.point, new Quaternion());
						Destroy (obj.gameObject, 1.5f);
					}
					// Every rigidbody that is hit gets pushed along the barrel, tilted upward,
					// whether or not it belongs to a character.
					hit.rigidbody.AddForce ( (transform.forward + Vector3.up * 1f).normalized * 10000);
				} else {
					obj = Instantiate (sparks, hit.point, new Quaternion());
					Destroy (obj.gameObject, 0.3f);
				}
			}



		}

	}

	void FireOff () { fire.gameObject.SetActive (false); }

	void Switch (bool bv) {
		if (bv == is_on) { return; }
		if (bv) { On(); }
		else  { Off(); }
	}
	
	void On() {
		trasser.Play();
		is_on = true;
	}

	void OnDisable () {
		// Stops the tracers and clears is_on so firing does not carry over once the object is
		// enabled again.
		Off();
	}

	void Off() {
		trasser.Stop();
		is_on = false;
	}
	
}
