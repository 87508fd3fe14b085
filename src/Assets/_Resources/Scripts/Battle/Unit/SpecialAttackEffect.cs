/*
 * Shows one label sprite that zooms in while fading in, holds, fades out and then destroys this
 * object. Init creates the label's material, then builds and starts the whole tween chain in one
 * pass.
 */
using UnityEngine;
using Scenes.ExpeditionMenu.Battle;

namespace Jalriren.Battle.Unit
{
  public class SpecialAttackEffect : MonoBehaviour
  {
    public Material material { get; private set; }

    // ------------------------------------------------------------------------
    public void Init(Sprite sprite, Vector3 pos)
    {
      var shader = Shader.Find("Sprites/Default");
      this.material = new Material(shader);
      CreateObject(sprite, pos);
    }

    private void CreateObject(Sprite sprite, Vector3 pos)
    {
      // Tween durations double when Time.timeScale exceeds 1.5, but the 0.5 s hold below does not.
      var sec = ( Time.timeScale > 1.5f )? 2.0f : 1.0f;
      var labelGO = new GameObject("DoubleAttackLabel");
      // Set before parenting; because SetParent is called with false, it becomes the offset under
      // this object.
      labelGO.transform.localPosition = pos;

      var spriteRenderer = labelGO.AddComponent<SpriteRenderer>();
      spriteRenderer.sprite = sprite;
      spriteRenderer.material = this.material;
      spriteRenderer.sortingLayerName = "UI";
      spriteRenderer.sortingOrder = 10000;

      labelGO.transform.SetParent(this.transform, false);

      var chain = new GoTweenChain();
      var inAnimation = new GoTweenFlow();

      var alpha = spriteRenderer.material.colorTo(0.25f * sec, Color.white, "_Color");
      var scale = this.transform.scaleTo(0.25f * sec, new Vector3(1, 1, 0.5f));
      // Sets the start state when the flow begins: fully transparent, with this object at three
      // times its final scale.
      inAnimation.setOnInitHandler((t) =>
        {
          spriteRenderer.material.color = Color.clear;
          this.transform.localScale = new Vector3(3, 3, 1.5f);
        });
      inAnimation.insert(0f, alpha);
      inAnimation.insert(0f, scale);

      var outAlpha = spriteRenderer.material.colorTo(0.25f * sec, Color.clear, "_Color");

      chain.append(inAnimation);
      chain.appendDelay(0.5f);
      chain.append(outAlpha);
      // Destroys the chain and then this object, which removes the label along with it.
      chain.setOnCompleteHandler((t) =>
        {
          t.destroy();
          Destroy(this.gameObject);
        });

      chain.play();
    }
  } // end SpecialAttackEffect
} // namespace Jalriren.Battle.Unit
