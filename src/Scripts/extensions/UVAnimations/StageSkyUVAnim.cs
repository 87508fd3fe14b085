using UnityEngine;

public class SkyUVAnim : MonoBehaviour
{
	Renderer rend;
	public float scrollSpeed = 0.5f;
	// Use this for initialization
	void Start () {
		rend = GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update () {
		// Grows with time along both axes, so the sky drifts diagonally without stopping.
		float offset = Time.time * scrollSpeed;
        rend.material.mainTextureOffset = new Vector2(offset, offset);
	}
}
