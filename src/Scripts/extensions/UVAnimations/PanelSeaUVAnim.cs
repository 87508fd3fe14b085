using UnityEngine;

namespace BattleField.UVAnimtion {
  public class SeaUVAnim : MonoBehaviour
  {
    Renderer rend;
    public float scrollSpeed = 0.5f;
    // Use this for initialization
    void Start () {
      rend = GetComponent<Renderer>();
    }
    
    // Update is called once per frame
    void Update () {
      // Swings between -scrollSpeed and +scrollSpeed, with a period of about 6.28 seconds.
      float offset = scrollSpeed * Mathf.Sin(Time.time);
      // Moves only along U, giving a side-to-side sway.
      rend.material.mainTextureOffset = new Vector2(offset, 0);
    }
  }
} 

namespace BattleField.UVAnimtion {
  public class SeaUVAnim1 : MonoBehaviour
  {
    Renderer rend;
    public float scrollSpeed = 0.5f;
    // Use this for initialization
    void Start () {
      rend = GetComponent<Renderer>();
    }
    
    // Update is called once per frame
    void Update () {
      float offset = scrollSpeed * Mathf.Sin(Time.time);
      // The same swing as SeaUVAnim, applied to both axes so it sways diagonally.
      rend.material.mainTextureOffset = new Vector2(offset, offset);
    }
  }
}
