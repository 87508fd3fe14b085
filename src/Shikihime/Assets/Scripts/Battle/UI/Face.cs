/*
 * Drives one party-member portrait slot in the battle HUD. FaceManager first gives the slot a
 * number, then calls Initialize with a unit's info. Initialize clears the slot, loads the face and
 * mask textures, sets up the ATB gauge and a buff-icon frame, and subscribes that frame to the
 * unit's buff notifications. From then on, Update redraws the gauges, HP/MP text, death mark and
 * buff icons every frame from the unit info. ClearSlot and Dispose take the slot back down, and
 * Update does nothing while no unit is bound.
 */
using Jalriren.Battle.BattleInfo;
using Jalriren.Battle.Unit;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Scenes.ExpeditionMenu.Battle;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalriren.Battle.UI
{	
	public class Face : MonoBehaviour
	{
        private const int SKILL_NAME_LIMIT_LENGTH = 7;

		public PlayerBattleUnitInfo unitInfo {
			get;
            private set;
		}

		public RawImage faceImage;
		public Image hpGauge;
		public Text hpText;
		public Image mpGauge;
		public Text mpText;
		public GameObject buffIconParentGO;
		public GameObject debuffIconParentGO;
        public GameObject deathMarkGO;
		public Text charaName;
		public ATBGauge _atbGauge;
        public Text _jobLevelText;

        private GoTween skillNameMoveTween;

        /// <summary>
        /// -1 marks a slot that FaceManager has not numbered yet; FindSlot matches against this
        /// value.
        /// </summary>
        private int _slotNo = -1;
        public int slotNo{ get{ return _slotNo; } }

		private FaceManager _faceManager;
        private BattleBuffFrame _buffFrame;

        private GameObject _draggingObject; // ドラッグ中のObject

		public void SetSlotNo(int i){
            Debug.Log("Face.SetSlotNo:"+i);
            _slotNo = i;
		}

		/// <summary>
		/// ClearSlot runs first, so a slot reused for another unit loses the old buff frame and
		/// gauges. Passing null leaves the slot in that cleared, grey state.
		/// </summary>
		public void Initialize(FaceManager faceManager, PlayerBattleUnitInfo a_unitInfo)
		{
			_faceManager = faceManager;
			ClearSlot();
            if (a_unitInfo == null)
            {
                return;   
            }
			unitInfo = a_unitInfo;
            _atbGauge.Initialize(unitInfo);
            _buffFrame = new BattleBuffFrame(faceManager.buffIconAsset, buffIconParentGO);


            // Both textures are keyed by the face file name without folder or extension, so
            // "a/b.png" looks up "b" under the face path and under the face mask path.
            string faceIconName = AssetBundlePaths.battle_face_path + Path.GetFileNameWithoutExtension(unitInfo.face_name);
            string faceMaskIconName = AssetBundlePaths.battle_face_mask_path + Path.GetFileNameWithoutExtension(unitInfo.face_name);
            Texture2D faceMaskTexture = faceManager.faceIcons.GetShikihimeBattleTexture(faceMaskIconName);
            // The mask texture goes into a new material built from this shader, so each slot gets
            // its own material instance.
            string materialPath = "UI/GradiateMask";
            Shader shader = Shader.Find(materialPath);
            Material material = new Material(shader);
            material.SetTexture("_MaskTex", faceMaskTexture);
            faceImage.material = material;

            faceImage.texture = faceManager.faceIcons.GetShikihimeBattleTexture(faceIconName);
            faceImage.color = Color.white;


            // The float casts avoid integer division. A max of zero gives infinity or NaN instead
            // of an exception.
            hpGauge.fillAmount = (float)unitInfo.real_hp / (float)unitInfo.max_hp;
            mpGauge.fillAmount = (float)unitInfo.real_mp / (float)unitInfo.max_mp;
            charaName.text = a_unitInfo.name;

            unitInfo.OnBuffNotify += _buffFrame.BuffNotify;

            _jobLevelText.text = "Lv" +a_unitInfo.job_level;

            // Needs a non-null string, because SetSkillAndTarget reads its Length.
            SetSkillAndTarget(string.Empty);
 		}

		private void ClearSlot()
		{
			_atbGauge.Clear();
			SetSkillAndTarget(string.Empty);
            if (_buffFrame != null)
            {
                _buffFrame.Dispose();
                _buffFrame = null;
            }
			hpText.text = string.Empty;
			mpText.text = string.Empty;
            // The gauges reset to full, not empty, so a cleared slot shows full bars with no
            // numbers.
            hpGauge.fillAmount = 1.0f; 
            mpGauge.fillAmount = 1.0f; 
			faceImage.color = Color.gray;
			faceImage.texture = null;
			charaName.text = string.Empty;
			unitInfo = null;
		}

		/// <summary>
		/// Unlike ClearSlot, this leaves the gauges and ATB gauge as they are, and it also drops
		/// the FaceManager reference.
		/// </summary>
		public void Dispose()
		{
			SetSkillAndTarget(string.Empty);
            if (_buffFrame != null)
            {
                _buffFrame.Dispose();
                _buffFrame = null;
            }
			_faceManager = null;
			faceImage.texture = null;
			charaName.text = string.Empty;
			unitInfo = null;
		}

		private void Update()
		{
			if(unitInfo == null) return;
            if (_buffFrame != null) // とりあえずnullチェック。消えた際にnullになるケースが来たのでるので。
            {
                // A living unit animates its buff icons; a dead one has them all cleared.
                if(unitInfo.alive)
                {
                    _buffFrame.Update();
                }else{
                    _buffFrame.Clear();
                }

            }
            // Because this runs every frame, the death mark is shown exactly while the unit is not
            // alive.
            deathMarkGO.SetActive(!unitInfo.alive);

            _atbGauge.UpdateGauge();

            hpGauge.fillAmount = (float)unitInfo.real_hp / (float)unitInfo.max_hp;
            hpText.text = unitInfo.real_hp.ToString();
            mpGauge.fillAmount = (float)unitInfo.real_mp / (float)unitInfo.max_mp;
            mpText.text = unitInfo.real_mp.ToString();
		}

		public void Flash()
		{
			_atbGauge.Flash ();
		}

        public void SetSkillAndTarget(string a_skillName, bool isActive = false)
        {
            // A name longer than SKILL_NAME_LIMIT_LENGTH is cut to its first seven characters plus
            // "…", so a ten-character name becomes eight characters. A null name throws on Length.
            var c = a_skillName.Length;
            if (a_skillName.Length > SKILL_NAME_LIMIT_LENGTH)
            {
                string str = string.Empty;
                for (int i = 0; i < SKILL_NAME_LIMIT_LENGTH; i++)
                {
                    str += a_skillName[i]; 
                }
                str += "…";
                a_skillName = str;
            }
            
        }

        private void SetPosition(GameObject obj, PointerEventData pointerEventData)
        {
            Vector2 result;
            // Converts the pointer's screen position into the canvas rectangle's local space
            // through the camera named "UICamera". FirstOrDefault yields null when no such camera
            // exists.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_faceManager.battleUIManager.canvasGO.GetComponent<RectTransform>(), pointerEventData.position, Camera.allCameras.FirstOrDefault(c => c.name == "UICamera"), out result);
            obj.GetComponent<RectTransform>().anchoredPosition = result;
        }

        private void DisposeskillNameMoveTween()
        {
            if (skillNameMoveTween != null)
            {
                // Completing before destroying makes the tween jump to its end state before it is
                // released.
                skillNameMoveTween.complete();
                skillNameMoveTween.destroy();
                skillNameMoveTween = null;
            }
        }
	}
}
