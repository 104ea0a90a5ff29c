/*
 * Turns the target by RotationSpeed degrees around RotationAxis in local space on every frame, so
 * the speed follows frame rate.
 */
using UnityEngine;

public class SimpleSpriteRotate : MonoBehaviour
{
    public Transform TransformToRotate;
    public float RotationSpeed = .5f;
    public Vector3 RotationAxis = new Vector3(0, 0, 1);

    private void Update()
    {
        TransformToRotate.Rotate(RotationAxis, RotationSpeed);
    }
}
