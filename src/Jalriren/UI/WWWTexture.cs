/*
 * Shows an image downloaded from a URL on the sibling Image and caches the sprites it creates by
 * URL for this component. SetTexture cancels any pending downloads and hides the image. It then
 * shows a cached sprite or starts a download that creates, shows and caches one. Dispose clears
 * the cache and cancels downloads, and it is hooked to the object's destruction.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace Jalriren.UI
{
	public class WWWTexture : MonoBehaviour
	{
		Dictionary<string, Sprite> _cachedSpriteDic = new Dictionary<string, Sprite>();
        private Image _image;
        private List<System.IDisposable> _wwwGetters;

        private Image image
        {
            get { return _image ?? (_image = GetComponent<Image>()); }
        }

        /// <summary>
        /// Recreates the dictionary after Dispose set it to null, so SetTexture keeps working after
        /// a Dispose.
        /// </summary>
        private Dictionary<string, Sprite> cachedSpriteDic
        {
            get
            {
                if (_cachedSpriteDic == null)
                {
                    _cachedSpriteDic = new Dictionary<string, Sprite>();
                }
                return _cachedSpriteDic;
            }
        }

        private List<System.IDisposable> wwwGetters
        {
            get
            {
                if(_wwwGetters == null)
                {
                    _wwwGetters = new List<System.IDisposable>();
                }
                return _wwwGetters;
            }
        }

        public void SetTexture(string url)
		{
            // Cancelling earlier requests keeps a slower download for an old URL from replacing
            // the newer image.
            foreach (var pendingGetter in wwwGetters)
            {
                pendingGetter.Dispose();
            }
            wwwGetters.Clear();
            ScheduledNotifier<float> notifier = new ScheduledNotifier<float>();
            // Stays transparent until a sprite is ready, and again if the download fails.
            image.color = Color.clear;
			if (cachedSpriteDic.Keys.Contains<string>(url))
			{
				image.color = Color.white;
				image.sprite = cachedSpriteDic[url];
            }
			else
			{
                var wwwGetter = ObservableWWW.GetWWW(url, null, notifier).Subscribe(www =>
                {
                    image.color = Color.white;
					// The sprite covers the whole texture with its pivot at the center.
					image.sprite = Sprite.Create(www.texture, new Rect(0,0,www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f) );
					cachedSpriteDic[url] = image.sprite;
                },
                WWWErrorException =>
                {
                    image.color = Color.clear;
                    Debug.logger.Log(WWWErrorException);
                });
                wwwGetters.Add(wwwGetter);
			}

            this.OnDestroyAsObservable().Subscribe(_ =>
            {
                Dispose();
            });
		}

		public void Dispose()
		{
			// Fields are checked directly rather than through the lazy getters, so Dispose does
			// not allocate new collections just to clear them.
			if(_cachedSpriteDic != null)
			{
				_cachedSpriteDic.Clear();
                _cachedSpriteDic = null;
            }
            if (_wwwGetters != null)
            {
                foreach(var wwwGetter in _wwwGetters)
                {
                    wwwGetter.Dispose();
                }
                _wwwGetters.Clear();
                _wwwGetters = null;
            }
		}

    }
}
