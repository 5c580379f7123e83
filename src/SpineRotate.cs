/*
 * Adds aiming rotation to a spine bone after animation, then calls
 * MachineGunController.AfterSpineRotate so the gun and tracers use the final pose. In
 * MachineGunMode with lifes above zero it tilts by ang_kof plus up_rot and by rt_rot, steering
 * those toward the gun's target and clamping them to ±45; without a target they halve each frame.
 * While ragdolled it does nothing, including the gun update.
 */
using UnityEngine;

public class SpineRotate : MonoBehaviour {
	public Vector3 axisUp = Vector3.right;
	public Vector3 axisRt = Vector3.right;
	public float ang_kof = -70;

	Animator antr;
	CharLife cl;


	float ang_cur;
	float up_rot;
	float rt_rot;
	MachineGunController mgc;

	public RagdollHelper rgh;

	void Start () {
		rgh = GetComponentInParent<RagdollHelper>();
		antr = transform.root.GetComponent<Animator>();
		cl = transform.root.GetComponent<CharLife>();
		mgc = GetComponentInChildren<MachineGunController>();
	}

	// -70 при упоре, 70 по умолчанию
	void LateUpdate () {

		if (rgh.ragdolled) { return; }

		ang_cur = ang_cur/2;
		if (antr.isInitialized) {
			// ближе к 180 поворот больше
			if (antr.GetBool("MachineGunMode") && cl.lifes > 0) {
				ang_cur = ang_kof;
				transform.rotation *= Quaternion.AngleAxis(ang_cur + up_rot , axisUp.normalized);
				transform.rotation *= Quaternion.AngleAxis(rt_rot , axisRt.normalized);
				if (mgc.target) {
					Vector3 toTarget = mgc.transform.InverseTransformPoint(mgc.target.position);
					// Normalized components are at most 1, so each angle moves at most 1 degree
					// per frame toward the target.
					up_rot += toTarget.normalized.x;
					rt_rot -= toTarget.normalized.y;
					up_rot = Mathf.Clamp (up_rot, -45, 45);
					rt_rot = Mathf.Clamp (rt_rot, -45, 45);
				} else {
					up_rot /= 2;
					rt_rot /= 2;
				}
			}
		}

		mgc.AfterSpineRotate();

	}
}
