/*
 * Moves the object up and down in a sine wave around its starting height.
 */
using System;
using UnityEngine;

[Serializable]
public class Oscillate : MonoBehaviour
{
    public float amplitude = 2;
    public float period = 3;
    public float phaseShift = 0;

    private float yInit;

    public void Start()
    {
        yInit = transform.position.y;
    }

    public void Update()
    {
        // With amplitude 2 and period 3, y swings between yInit − 2 and yInit + 2 every 3 seconds.
        float oscillation = amplitude * Mathf.Sin(phaseShift + 2 * Mathf.PI * Time.time / period);
        float y = yInit + oscillation;
        transform.position = new Vector3(transform.position.x, y, transform.position.z);
    }
}
