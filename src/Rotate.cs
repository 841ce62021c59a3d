/*
 * Spins its object about the local y axis at speed degrees per second, whatever the frame rate.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    private float angle;
    public float speed = 100.0f;

    void Start ()
    {
        angle = 0;
    }
    
    void Update ()
    {
        angle += speed * Time.deltaTime;
        transform.localRotation = Quaternion.Euler( 0, angle, 0 );
    }
}
