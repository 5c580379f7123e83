// The engine's part: loads the street scene and runs it.
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public static class Program {
	static GameObject Make (float x, float y, float z, Transform parent = null, bool active = true) {
		var g = new GameObject();
		// Deactivated before any component is added, so scripts on it get no Awake or OnEnable
		// until it is activated.
		g.SetActive(active);	// a prefab is inactive
		g.transform.SetParent(parent);
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	public static void Build () {
		// Ground: a sphere collider of radius 1000 centred 1000 below the origin, so its top lies
		// at y = 0.
		Make(0, -1000, 0).AddComponent<Collider>().radius = 1000;
		Make(0, 2, -3).AddComponent<Camera>();

		// The pedestrian is built inactive; its body child at height 1 is active itself but counts
		// as inactive through its parent.
		var ped = Make(0, 0, 0, null, false);
		ped.AddComponent<Rigidbody>();
		ped.AddComponent<Collider>();
		ped.AddComponent<CharLife>();
		ped.AddComponent<ThirdPersonCharacter>();
		var body = Make(0, 1, 0, ped.transform);
		body.AddComponent<Rigidbody>();
		body.AddComponent<Collider>();

		var spawner = Make(0, 0, 0);
		// Eight child marks at z = 25, with x = -13, -9, -5, -1, 3, 7, 11 and 15.
		for (int x = -13; x <= 15; x += 4) { Make(x, 1, 25, spawner.transform); }
		spawner.AddComponent<Peshehodes>().chars_prefs = new[] { ped.transform };

		var gunner = Make(0, 0, 0);
		var antr = gunner.AddComponent<Animator>();
		antr.SetBool("MachineGunMode", true);
		antr.SetBool("KickHand", true);
		gunner.AddComponent<CharLife>();
		gunner.AddComponent<RagdollHelper>();
		var spine = Make(0, 1, 0, gunner.transform).AddComponent<SpineRotate>();
		spine.axisUp = Vector3.up;
		spine.ang_kof = 0;
		var gun = Make(0.3f, 0.4f, 0.5f, spine.transform);
		gun.AddComponent<AudioSource>();
		Make(0, 0, 0.5f, gun.transform).AddComponent<ParticleSystem>();
		var mgc = gun.AddComponent<MachineGunController>();
		mgc.fire = Make(0, 0, 0.6f, gun.transform, false).transform;
		// Blood and sparks are inactive root objects, not children of the gun.
		mgc.blood = Make(0, 0, 0, null, false).AddComponent<ParticleSystem>().transform;
		mgc.sparks = Make(0, 0, 0, null, false).AddComponent<ParticleSystem>().transform;

		Make(0, 0, 0).AddComponent<UAdsManager>().interval = 10;
	}

	public static void Main () {
		Build();
		// 1500 frames of 0.02 s make 30 seconds of game time.
		for (int i = 0; i < 30 * 50; i++) { Engine.Frame(0.02f); }
		// Indexing throws if no active object has a MachineGunController.
		var target = Object.FindObjectsOfType<MachineGunController>()[0].target;
		// A null or destroyed target tests false, which prints none.
		Debug.Log("target: " + (target ? target.root.position.ToString() : "none"));
		foreach (var cl in CharLife.allChars) { Debug.Log(cl.transform.position + " lifes " + cl.lifes); }
	}
}
