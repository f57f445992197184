/*
 * Each frame puts the object at its Start position plus offset times scroll; SetScroll clamps
 * scroll to 0..1, so 0 is home and 1 is the full offset.
 */
using UnityEngine;

public class ShiftController : MonoBehaviour
{
    public Vector3 offset;
    [Range(0f, 1f)]
    public float scroll = 0f;

    private Vector3 startPosition;

    private void Start()
    {
        startPosition = transform.position;
    }

    private void Update()
    {
        transform.position = startPosition + offset * scroll;
    }

    public void SetScroll(float amount)
    {
        scroll = Mathf.Clamp01(amount);
    }
}
