/*
 * Keeps a shared list of enabled characters and reduces their life count when damaged.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharLife : MonoBehaviour {
	// Every living character, for the gun's SearchTarget.
	public static List<CharLife> allChars = new List<CharLife>();

	public int lifes = 100;

	void OnEnable () { allChars.Add(this); }

	void OnDisable () { allChars.Remove(this); }

	public void SetDamage (int damage) {
		// Not clamped, so lifes can drop below zero.
		lifes -= damage;
	}
}
