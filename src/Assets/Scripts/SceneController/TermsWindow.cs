/*
 * Terms-of-use modal for the splash screen: agreeing closes it and then runs onClickAgree,
 * disagreeing just closes it, and disposal clears the callback and destroys the window.
 */
using System;
using UnityEngine;

namespace Jalriren.SceneController
{
	/// <summary>
	/// スプラッシュの利用規約モーダル Script
	/// </summary>
	public class TermsWindow : WindowBase
	{
		public Action onClickAgree = null;

		public void OnClickAgreeButton()
		{
			AnimationClose(null);
			onClickAgree();
		}

		public void OnClickDisagreeButton()
		{
			AnimationClose(null);
		}

		protected override void Dispose()
		{
			onClickAgree = null;
			base.Dispose();
			Destroy(gameObject);
		}
	}
}
