/*
 * Flies forward at 160 units per second, destroyed after delay seconds.
 */
using UnityEngine;

public class Trail : MonoBehaviour
{

    public float delay;

    void Start() => Destroy(gameObject, delay);

    void Update() => transform.position += transform.forward * 160 * Time.deltaTime;
}
