/*
 * Estimates velocity each frame as displacement since the last frame over frame time, e.g. 0.5
 * units in 0.02 s gives 25 units/s.
 */
using UnityEngine;

[System.Serializable]
public class KinematicsAttributes : MonoBehaviour {
    public Vector3 velocity;

    private Vector3 lastPosition;

    public void Start() {
        lastPosition = transform.position;
        velocity = Vector3.zero;
    }

    public void Update() {
        velocity = (transform.position - lastPosition) / Time.deltaTime;
        lastPosition = transform.position;
    }
}
