/*
 * Replaces the live scene behind a popup with one blurred still. On enable the image is hidden.
 * After a short wait and the end of a frame, the listed cameras render, lowest depth first, into a
 * half-size temporary texture that the material is blitted over. The pixels are then copied into a
 * new texture shown by the image. The cameras stay disabled until OnDisable turns them back on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GarnoNo.Popup
{
	public class BlurOnce: MonoBehaviour
	{
		[SerializeField]
		private List<Camera> cameraList;
		[SerializeField] private RawImage image;
		[SerializeField]
		private Material material;

		WaitForSeconds waitTime = new WaitForSeconds(.1f);
		WaitForEndOfFrame frameEnd = new WaitForEndOfFrame();

		public void OnEnable()
		{
			image.enabled = false;
			StartCoroutine(TakeScreenShot());
		}

		protected IEnumerator TakeScreenShot()
		{
			yield return waitTime;
			yield return frameEnd;
			int height, width;

			height = (int) (Screen.height * 0.5f);
			width = (int) (Screen.width * 0.5f);
			var rt = RenderTexture.GetTemporary(width,height,24);
			rt.MarkRestoreExpected();

			cameraList = cameraList.OrderBy(p => p.depth).ToList();
			foreach (var cam in cameraList)
			{
				cam.targetTexture = rt;
				cam.Render();
			}
			Graphics.Blit(null,rt, material);
			Texture2D screenshot = new Texture2D(width,height, TextureFormat.RGB24,false);
			screenshot.ReadPixels(new Rect(0,0,width,height),0,0);
			screenshot.Apply();

			if (image.texture != null)
			{
				// Frees the still from an earlier enable so repeated showings do not pile up
				// textures.
				Destroy(image.texture);
			}
			image.texture = screenshot;
			image.enabled = true;

			foreach (var cam in cameraList)
			{
				cam.targetTexture = null;
				cam.enabled = false;
			}
			RenderTexture.active = null;
			RenderTexture.ReleaseTemporary(rt);
		}

		private void OnDisable()
		{
			foreach (var cam in cameraList)
			{
				if(cam != null)
					cam.enabled = true;
			}
		}
	}
}
