/*
 * Describes a banner with an image path, a link, a display period, and OS and opener types stored
 * as ints.
 */
using UnityEngine;
using LitJson;
using Jalriren.Core;
using System;

namespace Jalriren.VO
{
    [System.Serializable]
    public class EventBannerVO
    {
        public enum OPENER_TYPE
        {
            webview,
            browser,
        }

        public enum OS_TYPE
        {
            all,
            ios,
            android,
        }

        public string image_path;
        public string url;
        public DateTime begin_time;
		public DateTime end_time;
		public int os_type;
        public int opener_type;

		public string absoluteUrl
		{
			get
			{
				// A url starting with "http", which also covers "https", is returned unchanged.
				// Any other url is joined to ServerConfig.Instance.siteHost with a slash, so
				// "event/a" becomes siteHost + "/event/a". A null url throws here.
				if (url.StartsWith("http")) return url;
				return ServerConfig.Instance.siteHost+"/"+url;
			}
		}
	}
}
