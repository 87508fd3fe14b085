/*
 * Drives the 2D chip of a garden unit that mirrors a GardenUnit3d. It projects the 3D transform
 * into UI space and picks a facing clip from an explicit direction or the y rotation. While the
 * chip is dragged, it moves the 3D unit. A tap either collects stamina the unit holds through the
 * garden proxy, or sets a surprise state, shows a timed mark, requests focus and calls the click
 * callback. Execute must be called every frame for the mark to time out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jalriren.SwfMovieClip;
using Jalriren.SceneController;
using VO = Jalriren.VO;
using Core = Jalriren.Core;

namespace Scenes.Garden
{
	public class GardenUnit : GardenObject
	{
		public System.Action<Vector2, Vector2> setFocusPosition { private get; set; }

		void Awake()
		{
			_movieClip = GetComponentInChildren<ShikihimeMovieClip>();
		}

		/// <summary>
		/// This relies on the movie clip fetched in Awake. The raw clip name starts empty, so the
		/// first UpdatePosture always starts a clip.
		/// </summary>
		public void Initialize(GardenUnit3d unit3d, VO.UnitVO unitVO, System.Action<VO.UnitVO, int> onClick, MovieClipAsset chipAsset, Camera uiCamera, float baseHeight, int haveAp) {
			Initialize(uiCamera, baseHeight);
			_unit3d = unit3d;
			_unitVO = unitVO;
			_movieClip.gameObject.name = unitVO.name;
			_movieClip.Initialize(chipAsset);
			_onClick = onClick;
			_animCmd = "walk";
			_animCmdRaw = string.Empty;
			_haveAp = haveAp;
			_apMark.SetActive(0 < haveAp);
		}

		public override void Execute()
		{
			if(_markFlag) {
				// Counts down from the 1 second set in OnClick.
				_markTime -= Time.deltaTime;
				if(_markTime <= 0.0f) {
					_mark.SetActive(false);
					_markFlag = false;
				}
			}
		}

		public void SetAnimCommand(string cmd, GardenBuilding3d currentSpot = null)
		{
			// The spot is only read by the attack clip's callback, which shakes that building.
			_currentSpot = currentSpot;
			_animCmd = cmd;
		}

		public void UpdatePosture(Transform src, GardenUnit3d.Direction directionType = GardenUnit3d.Direction.NONE)
		{
			transform.localPosition = Calculate2D(src.position);
			switch(directionType)
			{
				case GardenUnit3d.Direction.RIGHT_UP:
					GotoAndPlay(_animCmd + "_b", true);
					break;
				case GardenUnit3d.Direction.RIGHT_DOWN:
					GotoAndPlay(_animCmd + "_f", true);
					break;
				case GardenUnit3d.Direction.LEFT_UP:
					GotoAndPlay(_animCmd + "_b", false);
					break;
				case GardenUnit3d.Direction.LEFT_DOWN:
					GotoAndPlay(_animCmd + "_f", false);
					break;
				case GardenUnit3d.Direction.NONE:
					// With no direction given, the y rotation picks the clip. For example, 100
					// degrees falls in the 45 to 135 range and plays _f with the flag true.
					// Anything above 315 behaves like 0 to 45.
					float deg = src.localRotation.eulerAngles.y;
					if 		(deg <=  45.0f)	 GotoAndPlay(_animCmd + "_b", true);
					else if (deg <= 135.0f)  GotoAndPlay(_animCmd + "_f", true);
					else if (deg <= 225.0f)  GotoAndPlay(_animCmd + "_f", false);
					else if (deg <= 315.0f)  GotoAndPlay(_animCmd + "_b", false);
					else 					 GotoAndPlay(_animCmd + "_b", true);
			    	break;
			    default:
			    	break;
			}
		}

		void GotoAndPlay(string cmdRaw, bool reverse)
		{
			// A clip restarts only when its name changes. The reverse flag is set on every call,
			// even when no restart happens.
			if(_animCmdRaw != cmdRaw) {
				if(_animCmd == "down")
				{
					// The down clip plays once, and only the front variant then loops its _end
					// clip.
					_movieClip.GotoAndPlay(cmdRaw, false, 1.0f, () => {
						if(cmdRaw == "down_f")
						{
							_movieClip.GotoAndPlay(cmdRaw + "_end", true);
						}
					});
				}
				else if(_animCmd == "attack")
				{
					_movieClip.GotoAndPlay(cmdRaw, true, 1.0f, () => {
						if(_currentSpot != null)
						{
							_currentSpot.gb2d.Shake();
						}
					});
				}
				else
				{
					_movieClip.GotoAndPlay(cmdRaw, true);
				}
				_animCmdRaw = cmdRaw;
			}
			_movieClip.reverse = reverse;
		}

		public void OnClick()
		{
			// A tap that ends a drag is ignored.
			if(_isDrag == false) {
				if(_haveAp > 0)
				{
					var oldAp = Core.App.core.playerVO.ap;
					// The player's ap is read before the request so the callback can compute the
					// gain. A gain of zero or less shows the at-cap message instead.
					Core.App.proxy.gardenProxy.ReceiveGardenAp(() => {
						_apMark.SetActive(false);
						_haveAp = 0;
						_unit3d.SetAIState(global::Scenes.Garden.GardenUnit3d.AIState.ApDanced);
						var diff = Core.App.core.playerVO.ap - oldAp;
						if(diff > 0)
						{
							var confirmWindow = ConfirmWindow.Build("確認", _unitVO.job_name + "が、スタミナを" + diff + "くれました");
							WindowManager.OpenWithModal(confirmWindow);
						}
						else
						{
							var confirmWindow = ConfirmWindow.Build("確認", _unitVO.job_name + "が、スタミナをくれましたが\n上限値なので受け取れませんでした");
							WindowManager.OpenWithModal(confirmWindow);
						}
					});
				}
				else
				{
					_unit3d.SetAIState(global::Scenes.Garden.GardenUnit3d.AIState.Surprise);
					_mark.SetActive(true);
					_markFlag = true;
					_markTime = 1.0f;
					if(setFocusPosition != null) {
						// Requests focus on the chip's own anchored position, with a zero offset.
						setFocusPosition(GetComponent<RectTransform>().anchoredPosition, Vector2.zero);
					}
					if(_onClick != null) {
						_onClick(_unitVO, 0);
					}
				}
			}
		}

		public void OnChangeGardenBuilding(List<int> spotIds)
		{
			_unit3d.OnChangeGardenBuilding(spotIds);
		}

		public override void OnBeginDrag(PointerEventData pointerEventData)
		{
			// The AI is held in Transport while dragging, and set to Transported on release.
			_unit3d.SetAIState(global::Scenes.Garden.GardenUnit3d.AIState.Transport);
			_isDrag = true;
		}

		public override void OnDrag(PointerEventData pointerEventData)
		{
			_unit3d.transform.position = Calculate3D(pointerEventData.position);
		}

		public override void OnEndDrag(PointerEventData pointerEventData)
		{
			_unit3d.transform.position = Calculate3D(pointerEventData.position);
			_unit3d.SetAIState(global::Scenes.Garden.GardenUnit3d.AIState.Transported);
			_isDrag = false;
		}

		[SerializeField] GameObject _mark, _apMark;
		VO.UnitVO _unitVO;
		ShikihimeMovieClip _movieClip;
		GardenUnit3d _unit3d;
		string _animCmd;
		string _animCmdRaw;
		bool _isDrag;
		bool _markFlag;
		float _markTime;
		int _haveAp;
		System.Action<VO.UnitVO, int> _onClick;
		GardenBuilding3d _currentSpot;
	}
}
