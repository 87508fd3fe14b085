/*
 * Draws a textured, additively blended, tilted capsule under its GameObject and spins it every
 * frame while the component is enabled. Init must run before Show, Hide or the mask calls, because
 * they all use the capsule Init creates.
 */
using System;
using UnityEngine;

namespace Jalriren.Battle.Unit
{
	public class OwnPartyEffect : MonoBehaviour
	{
		private GameObject go;
		public OwnPartyEffect()
		{
		}

		public void Init(Texture a_texture){
			go = GameObject.CreatePrimitive (PrimitiveType.Capsule);
			go.name = "OwnPartyEffect";
			go.transform.Rotate (new Vector3 (60, 0, 0));
			// Passing false keeps the 60 degree tilt relative to this object rather than to the
			// world.
			go.transform.SetParent (this.transform, false);
			go.GetComponent<MeshRenderer> ().sortingLayerName = "Character";
			go.GetComponent<MeshRenderer> ().sortingOrder = 0;
			go.GetComponent<CapsuleCollider> ().enabled = false;
			// If the shader can't be found, Init throws and the capsule keeps its default
			// material.
			Shader shader = Shader.Find("Sprites/ZTestOff/Additive");
			if (!shader) {
				throw new Exception("[OwnPartyEffect] shader == null");
			}
			Material mat = new Material(shader);
			mat.mainTexture = a_texture;
			go.GetComponent<MeshRenderer> ().material = mat;
		}

		void Update(){
			if(go != null){
				// Turns a fixed 2 degrees per frame, so spin speed follows the frame rate.
				go.transform.Rotate (new Vector3(0, 0, -2));
			}
		}

		public void Show(){
			this.enabled = true;
			go.SetActive (true);
		}

		public void Hide(){
			// Disabling the component also stops Update from spinning the capsule.
			this.enabled = false;
			go.SetActive (false);
		}

		// 対象にタッチする際のマスク
		public void StartMask(){
			go.GetComponent<MeshRenderer>().material.SetColor("_Color", new Color(0.50f, 0.50f, 0.50f, 0.50f));
		}


		public void StopMask(){
			go.GetComponent<MeshRenderer>().material.SetColor("_Color", Color.white);
		}
	}

}
