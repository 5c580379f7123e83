/*
 * A component holding one public flag, ragdolled, and nothing else.
 */
using UnityEngine;

public class RagdollHelper : MonoBehaviour {
	public bool ragdolled;
}
