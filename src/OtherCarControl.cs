/*
 * Holds each traffic car's speed, which GameController applies every frame.
 */
using UnityEngine;

public class OtherCarControl : MonoBehaviour {
	public float speed = 5;
}
