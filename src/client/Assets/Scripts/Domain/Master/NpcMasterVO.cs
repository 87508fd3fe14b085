/*
 * Identifies an NPC by code and name, and builds the bundle path of its face scene for a given
 * emotion.
 */
using System;
using UnityEngine;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO
{
	[Serializable]
	public class NpcMasterVO
	{

		#region public members
		public enum CODE
		{
			FUYOU = 1,
			TANKO = 2,
			MASHIRO = 3,
			SIRAN = 4
		};
		public const int TANKO_AREA_CODE = 21;
		public const int MASHIRO_AREA_CODE = 25;
		public const int SIRAN_AREA_CODE = 46;

		public int code;
		public string name;
		#endregion

		#region public methods

		public string FaceScenePath(int emotion = 1){ 
			// Zero-pads code to 3 digits and emotion to 4. For example, code 3 with emotion 1
			// gives face_scene_path + "c_0_003_0001". PadLeft never truncates, so larger numbers
			// simply come out longer.
			return AssetBundlePaths.face_scene_path + "c_0_" + code.ToString().PadLeft(3,'0') + "_" + emotion.ToString().PadLeft(4,'0');
		}

		#endregion
	}
}
