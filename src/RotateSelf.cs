/*
 * Spins its object around local up by speed degrees each physics step.
 */
using UnityEngine;

public class RotateSelf : MonoBehaviour {
    public float speed = 2;
	void Start () {
	
	}
	void FixedUpdate () {
        this.transform.Rotate(Vector3.up * speed);
	}
}
