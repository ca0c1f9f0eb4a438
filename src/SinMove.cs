using UnityEngine;

/// <summary>
/// Bobs an object (a tutorial arrow) along axis on a sine wave around its original position,
/// which UpdateOriginalPosition moves.
/// </summary>
[System.Serializable]
public class SinMove : MonoBehaviour
{
	public Vector3 axis = Vector3.up;
	public float amplitude = 1f;
	public float speed = 3f;
	Vector3 originalPosition;

	public virtual void Awake()
	{
		originalPosition = transform.position;
	}

	public virtual void UpdateOriginalPosition(Vector3 world)
	{
		originalPosition = world;
		Update();
	}

	public virtual void Update()
	{
		transform.position = originalPosition + axis * (amplitude * Mathf.Sin(Time.time * speed));
	}
}
