/*
 * Checks the street scene from Program.Build with xunit facts, each starting from a fresh scene
 * that the constructor builds. Game time passes only through Run, which steps the engine in frames
 * of 0.02 s. The facts then read pedestrian positions, the gun's target, lifes, rigidbody
 * velocity, active particle systems and console output, sometimes after changing a flag, a
 * rotation or a wall.
 */
using System.Linq;
using Quaternion = System.Numerics.Quaternion;
using Vector3 = System.Numerics.Vector3;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;

// The engine is static: xunit runs one class's tests one by one.
public class JobTests {
	MachineGunController gun;
	Transform gunner => gun.transform.root;
	static ThirdPersonCharacter[] peds => Object.FindObjectsOfType<ThirdPersonCharacter>();
	static ParticleSystem[] effects => Object.FindObjectsOfType<ParticleSystem>();

	/// <summary>
	/// Destroys the object of every Transform on an active object, runs one frame so those queued
	/// deaths take effect, then builds a new scene.
	/// </summary>
	public JobTests () {
		foreach (var t in Object.FindObjectsOfType<Transform>()) { Object.Destroy(t.gameObject); }
		Engine.Frame(0.02f);
		Program.Build();
		gun = Object.FindObjectsOfType<MachineGunController>()[0];
	}

	static void Run (float seconds) {
		// Steps whole 0.02 s frames until the running total reaches seconds, about 50 frames for
		// Run(1).
		for (float t = 0; t < seconds; t += 0.02f) { Engine.Frame(0.02f); }
	}

	[Fact]
	public void Pedestrians_come_to_free_marks_and_go_out_of_view () {
		Run(2.5f);
		Assert.InRange(peds.Length, 1, 2);
		Run(10);
		// Five of the eight marks from Program.Build, in this order.
		Assert.Equal(new[] { -13f, -9, -5, -1, 3 }, peds.Select(p => p.transform.position.x));
		var kept = peds[0].GetComponent<CharLife>();
		Object.Destroy(peds[0]);
		// Turned half round, the camera faces -z, away from the marks at z = 25.
		Camera.main.transform.rotation = Quaternion.AngleAxis(180, Vector3.up);
		Run(3);
		Assert.Empty(peds);
		Assert.Equal(new[] { gunner.GetComponent<CharLife>(), kept }, CharLife.allChars);
	}

	[Fact]
	public void Gun_aims_at_the_nearest_in_front_unless_ragdolled () {
		Run(10);
		Assert.Equal(-1, gun.target.root.position.x);
		Assert.True(gun.transform.InverseTransformPoint(gun.target.position).normalized.z > 0.9999f);
		gunner.GetComponent<RagdollHelper>().ragdolled = true;
		Run(1.6f);
		Assert.Equal(Quaternion.Identity, gun.transform.parent.localRotation);
		Assert.Single(effects);
		// Turned half round, the gunner faces -z, away from every mark.
		gunner.rotation = Quaternion.AngleAxis(180, Vector3.up);
		Run(1);
		Assert.Null(gun.target);
	}

	[Fact]
	public void Gun_shoots_the_target_until_KickHand_is_off () {
		Run(10);
		var target = gun.target.root.GetComponent<CharLife>();
		var lifes = target.lifes;
		Run(1);
		// A shot waits for over 0.1 s of whole frames: 8 to 10 a second.
		Assert.InRange(lifes - target.lifes, 80, 100);
		Assert.True(gun.target.GetComponent<Rigidbody>().velocity is { Y: > 0, Z: > 0 });
		Assert.Contains(effects, e => Vector3.Distance(e.transform.position, gun.target.position) < 1);
		gunner.GetComponent<Animator>().SetBool("KickHand", false);
		Run(1.6f);
		Assert.False(Assert.Single(effects).isPlaying);
	}

	[Fact]
	public void Gun_sparks_on_walls_but_never_hits_the_gunner () {
		var wall = new GameObject().AddComponent<Collider>().transform;
		wall.position = gun.transform.TransformPoint(Vector3.forward * 3);
		Run(0.4f);
		Assert.NotEqual(1, effects.Length);
		wall.SetParent(gunner);
		Run(0.4f);
		Assert.Single(effects);
	}

	[Fact]
	public void Adverts_show_at_start_then_each_interval_once () {
		new GameObject().AddComponent<UAdsManager>();
		var log = new System.IO.StringWriter();
		System.Console.SetOut(log);
		Run(12.9f);
		// Splitting on n occurrences gives n + 1 pieces, so 2 means one advert and 3 means two.
		Assert.Equal(2, log.ToString().Split("Show Ad!!!").Length);
		Run(0.2f);
		Assert.Equal(3, log.ToString().Split("Show Ad!!!").Length);
	}
}
