/*
 * Drives one unit face icon whose child parts are all optional. Awake finds them by name, and
 * Initialize stores the UnitVO and fills each part that exists: the face texture through an
 * asynchronous asset-bundle load, rarity stars, a status value chosen by a sort index, the
 * job/attribute icon, a rank frame from the enhancement grade, HP/MP bars when tower data is
 * given, and a click callback. The pending load's subscriptions live in _loadSubs. They are
 * disposed when the load completes, and the UnitVO overload also disposes them before starting a
 * new load.
 */
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scenes.Shared
{
  public class UnitFaceIcon : MonoBehaviour
  {
    private RawImage _unitIconRawImage;
    private Text _statusText;
    private RarityStars _rarityStars;
    private RawImage _rankFrameImage;
    private JobAttrIcon _jobAttrIcon;

    private GameObject _selectFrame;
    private GameObject _statusBar;

    private Button _button;

    private UnitVO _unitVO;

    /// <summary>
    /// Subscriptions of the face-icon load in progress; null when no load is pending.
    /// </summary>
    private List<IDisposable> _loadSubs;

    /// <summary>
    /// Size the prefab is laid out at; SetSize scales relative to it.
    /// </summary>
    const float ORIGIN_SIZE = 128f;

    public UnitVO unitVO { get { return this._unitVO; } }

    /// <summary>
    /// A missing child leaves its field null, and Initialize and SetIconColor then skip that part.
    /// </summary>
    void Awake()
    {
      GameObject unitIcon = this.FindDeep("UnitIcon", true);
      if (unitIcon != null)
      {
        _unitIconRawImage = unitIcon.GetComponent<RawImage>();
      }

      GameObject rarityStarsGO = this.FindDeep("RarityStars", true);
      if (rarityStarsGO != null)
      {
        _rarityStars = rarityStarsGO.GetComponent<RarityStars>();
      }

      GameObject rankFrameGO = this.FindDeep("RankFrame", true);
      if (rankFrameGO != null)
      {
        _rankFrameImage = rankFrameGO.GetComponent<RawImage>();
      }

      GameObject jobAttrGO = this.FindDeep("JobAttrIcon", true);
      if (jobAttrGO != null)
      {
        _jobAttrIcon = jobAttrGO.GetComponent<JobAttrIcon>();
      }

      GameObject iconStatusText = this.FindDeep("StatusText", true);
      if (iconStatusText != null)
      {
        _statusText = iconStatusText.GetComponent<Text>();
      }

      GameObject iconStatusBar = this.FindDeep("StatusBar", true);
      if (iconStatusBar != null)
      {
        _statusBar = iconStatusBar;
      }

      _button = this.GetComponent<Button>();
    }

    public void Initialize(UnitVO unitVO, int sortType = 0, Action<UnitVO> onClick = null, TowerUnitVO towerUnitVO = null)
    {
      this._unitVO = unitVO;

      SetUnitFaceIcon(unitVO);

      if (_rarityStars != null)
      {
        _rarityStars.InstantiateRarityStars(_unitVO.rarity);
      }

      if (_statusText != null)
      {
        SetStatusText(sortType);
      }

      if (_jobAttrIcon != null)
      {
        _jobAttrIcon.SetData(_unitVO);
      }

      if (_rankFrameImage != null)
      {
        Texture rankFrameLarge = null;

        // Enhancement levels without a grade entry fall back to the white frame. A grade outside 0
        // to 5 leaves the texture null.
        if (!App.core.enhancemetnGradeMasterDic.Keys.Contains(unitVO.enhancement_level))
        {
          rankFrameLarge = SceneLoader.Instance.uiAssets.rankWhite;
        }
        else
        {
          int rank = App.core.enhancemetnGradeMasterDic[unitVO.enhancement_level].grade;

          switch (rank)
          {
            case 0: rankFrameLarge = SceneLoader.Instance.uiAssets.rankWhite; break;
            case 1: rankFrameLarge = SceneLoader.Instance.uiAssets.rankBronze; break;
            case 2: rankFrameLarge = SceneLoader.Instance.uiAssets.rankSilber; break;
            case 3: rankFrameLarge = SceneLoader.Instance.uiAssets.rankGold; break;
            case 4: rankFrameLarge = SceneLoader.Instance.uiAssets.rankPurple; break;
            case 5: rankFrameLarge = SceneLoader.Instance.uiAssets.rankRaibow; break;
            default: break;
          }
        }

        _rankFrameImage.texture = rankFrameLarge;
      }

      if (_statusBar != null && towerUnitVO != null)
      {
        _statusBar.SetActive(true);

        var hp = _statusBar.FindDeep("Hp", true).transform;
        var mp = _statusBar.FindDeep("Mp", true).transform;

        // Each bar's x scale is current over max; for example, hp 30 of max_hp 120 gives 0.25. The
        // float casts keep integer division from truncating it to 0.
        hp.localScale = new Vector3((float)towerUnitVO.hp / (float)unitVO.max_hp, hp.localScale.y);
        mp.localScale = new Vector3((float)towerUnitVO.mp / (float)unitVO.max_mp, mp.localScale.y);
      }

      if (_button != null && onClick != null)
      {
        // Cleared first so that calling Initialize again replaces the handler rather than stacking
        // another one.
        _button.onClick.RemoveAllListeners();

        _button.onClick.AddListener(() =>
        {
          onClick(this._unitVO);
        });
      }
    }

    public void SetIconColor(Color color)
    {
      if (_rarityStars != null)
      {
        SetChildIconColor(_rarityStars.transform, color);
      }

      if (_jobAttrIcon != null)
      {
        SetChildIconColor(_jobAttrIcon.transform, color);
      }

      if (_unitIconRawImage != null)
      {
        _unitIconRawImage.color = color;
      }

      if (_rankFrameImage != null)
      {
        _rankFrameImage.color = color;
      }

      if (_statusBar != null)
      {
        _statusBar.GetComponent<Image>().color = color;

        SetChildIconColor(_statusBar.transform, color);
      }
    }

    /// <summary>
    /// Every direct child must carry a MaskableGraphic, because the result is used without a null
    /// check.
    /// </summary>
    private void SetChildIconColor(Transform target, Color color)
    {
      foreach(Transform child in target)
      {
        MaskableGraphic graphic = child.GetComponent<MaskableGraphic>();
        graphic.color = color;
      }
    }

    /// <summary>
    /// Disposes any pending load first, so an earlier, slower load cannot later overwrite this
    /// unit's texture.
    /// </summary>
    public void SetUnitFaceIcon(UnitVO unitVO)
    {
      DisposeLoadSubscription();

      SetUnitFaceIcon(unitVO.face_icon_image_path, unitVO.face_icon_mask_path);
    }

    public void SetUnitFaceIcon(string faceIconPath, string maskPath)
    {
      if (_unitIconRawImage != null)
      {
        // Kept hidden until both the face and mask textures have arrived.
        _unitIconRawImage.enabled = false;

        var paths = new List<string>();
        paths.Add(faceIconPath);
        paths.Add(maskPath);

        // The callback's dictionary is keyed by the requested paths, so both lookups below use the
        // same strings.
        _loadSubs = SceneLoader.Instance.LoadAssetBundlesAsync(paths, (Dictionary<String, UnityEngine.Object> assets) =>
        {
          // Unity's null check also treats a destroyed RawImage as null, so a callback arriving
          // after destruction does nothing.
          if (_unitIconRawImage != null)
          {
            _unitIconRawImage.texture = (Texture2D)assets[faceIconPath];

            var shaderName = "UI/GradiateMask";  // シェーダ名をつける

            var shader = Shader.Find(shaderName);  // シェーダーをリソースから取得
            // A new material is created on each load, carrying this unit's mask in _MaskTex.
            var material = new Material(shader);

            material.SetTexture("_MaskTex", (Texture2D)assets[maskPath]);

            _unitIconRawImage.material = material;

            DisposeLoadSubscription();

            _unitIconRawImage.enabled = true;
          }
        });
      }
    }

    /// <summary>
    /// Preferred size keeps layout groups reserving the new size, and the scale shrinks the
    /// contents to match; for example, size 64 gives a scale of 64/128 = 0.5.
    /// </summary>
    public void SetSize(float size)
    {
      var element = this.transform.GetComponent<LayoutElement>();
      if (element != null)
      {
        element.preferredHeight = element.preferredWidth = size;
      }

      (this.transform as RectTransform).localScale = new Vector2(size / ORIGIN_SIZE, size / ORIGIN_SIZE);
    }

    /// <summary>
    /// Does nothing when no load is pending, so repeated calls are harmless.
    /// </summary>
    private void DisposeLoadSubscription()
    {
      if (_loadSubs != null)
      {
        foreach (IDisposable subscription in _loadSubs)
        {
          if (subscription != null)
          {
            subscription.Dispose();
          }
        }

        _loadSubs.Clear();
        _loadSubs = null;
      }
    }
    /// <summary>
    /// Picks the stat to show from sortType. Initialize's default 0 shows the job level, and any
    /// unlisted value blanks the text.
    /// </summary>
    private void SetStatusText(int sortType)
    {
      switch (sortType)
      {
        case 0: // レベル
          _statusText.text = "Lv" + _unitVO.job_level.ToString();
          break;
        case 1: // 戦闘力
          _statusText.text = _unitVO.power.ToString();
          break;
        case 2: // 式姫の欠片
          // Fragment count comes from the first item whose master kind_code equals the unit's
          // shikihime_code; with no such item it shows 0.
          var item = App.core.items.FirstOrDefault(vo => vo.master.kind_code == _unitVO.shikihime_code);
          int hasAmount = 0;
          if (item != null)
          {
            hasAmount = item.num;
          }
          _statusText.text = hasAmount.ToString() + "枚";
          break;
        case 3: // 傀刀の位型
          // Maps enhancement_code to its level, then the level to its grade, without the key check
          // the rank-frame code does. It is shown one-based: grade 0 displays "1".
          EnhancementGradeMasterVO grade = App.core.enhancemetnGradeMasterDic[App.core.enhancementMasterDic[_unitVO.enhancement_code].level];
          _statusText.text = (grade.grade + 1).ToString();
          break;

        case 4: // HP
          _statusText.text = _unitVO.max_hp.ToString();
          break;
        case 5: // MP
          _statusText.text = _unitVO.max_mp.ToString();
          break;
        case 6: // 物理攻撃
          _statusText.text = _unitVO.physical_offence.ToString();
          break;
        case 7: // 魔法攻撃
          _statusText.text = _unitVO.magical_offence.ToString();
          break;
        case 8: // 物理防御
          _statusText.text = _unitVO.physical_defence.ToString();
          break;
        case 9: // 魔法防御
          _statusText.text = _unitVO.magical_defence.ToString();
          break;
        case 10: // 詩歌
          _statusText.text = _unitVO.total_mind.ToString();
          break;
        case 11: // 舞踊
          _statusText.text = _unitVO.total_agility.ToString();
          break;
        default:
          _statusText.text = string.Empty;
          break;
      }
    }
  }
}
