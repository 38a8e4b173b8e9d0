using UnityEngine;

/// <summary>
/// Bobs an object on a sine wave around its starting position and spins it continuously.
/// </summary>
public class Animation : MonoBehaviour {
    public float amplitude = 1f;
    public float frequency = 1f;
    public Vector3 rotationSpeed = new Vector3(0f, 45f, 0f);
    private Vector3 initialPosition;
    public Vector3 offset;

    void Start()
    {
        // Captured once, so the bob never drifts; moving the object at runtime gets overwritten
        // each frame.
        initialPosition = transform.position;
    }

    void Update()
    {
        // Modify the vertical position (Y-axis) to create the up-and-down motion
        float newY = Mathf.Sin(Time.time * frequency) * amplitude;

        // Apply the new position to the coin while keeping X and Z positions unchanged
        transform.position = initialPosition + new Vector3(0f, newY, 0f) + offset;

        // Rotate the coin around its Y-axis
        transform.Rotate(rotationSpeed * Time.deltaTime);
    }
}
