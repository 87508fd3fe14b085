/*
 * Collects and loads the asset bundles a battle needs, and keeps the loaded objects in one shared
 * dictionary keyed by bundle path. LoadAssetBundle reads the current battle from App.core. It
 * builds the set of paths for the field, party units, enemies, effects and ability icons that the
 * dictionary does not yet hold. It then runs LoadAssetBundlesAsync on App's coroutine runner,
 * passing that same dictionary as the output. Other code reads results through GetAsset;
 * BattleEffect, for example, looks up its effect prefabs there, so loading has to finish before
 * those lookups.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.Util;
using Jalriren.VO;

namespace Jalriren.Battle
{
	/// <summary>
	/// Holds no state besides loadedAssets. Instance is the shared copy, though the public
	/// constructor also allows separate ones.
	/// </summary>
	public class BattleAssets
	{
		/// <summary>
		/// Keys are full bundle paths, such as AssetBundlePaths.char_chip_path plus an image name.
		/// LoadAssetBundle skips a reload when the key is present, so an entry stored by SetAsset
		/// under the same path also suppresses loading.
		/// </summary>
		Dictionary<string, Object> loadedAssets = new Dictionary<string, Object>();

		public BattleAssets()
		{
		}

        private static BattleAssets _instance;

		/// シングルトンインスタンス
		/// <remarks>
		/// intro/outro 終了後に削除される前提のため、静的フィールドにしている。
		/// </remarks>
		public static BattleAssets Instance
		{
			get
			{
				// Created on first access and kept afterwards; Clear empties its contents but
				// never resets this field.
				if( _instance == null )
				{
					_instance = new BattleAssets();
				}
				return _instance;
			}
		}
        
		public void Clear()
		{
			Debug.logger.LogWarning("BattleAsset", "Clear");
			// After this, the next LoadAssetBundle call queues every path again, because none is
			// found in the dictionary.
			loadedAssets.Clear();
		}
		
		public void SetAsset(string assetName, Object asset)
		{
			// Indexer assignment overwrites an existing entry under the same name instead of
			// throwing on a duplicate.
			loadedAssets[assetName] = asset;
		}

		public T GetAsset<T>(string assetName) where T : Object
		{
			Object tmp = null;
			if (loadedAssets.TryGetValue(assetName, out tmp))
			{
				// The as cast yields null when the stored object is not a T, so callers get null
				// both for a missing name and for a wrong type.
				return tmp as T;
			}
			return null;
		}
		
		public void LoadAssetBundle(BattleEffects effects, System.Action onFinish)
		{
            // A HashSet, so that a path requested by several units or enemies is queued only once.
            HashSet<string> assetBundleNameSet = new HashSet<string>();

            // Every group below is checked against loadedAssets the same way, except the favorite
            // face icon paths, which are added without the check.
            if (!loadedAssets.ContainsKey(GetBattleFieldName()))
            {
                assetBundleNameSet.Add(GetBattleFieldName());
            }

            // These intermediate sets hold bare image or effect names, deduplicated before each is
            // prefixed with its bundle path.
            HashSet<string> charChipSet = new HashSet<string>();
            HashSet<string> bczFaceSet = new HashSet<string>();
            HashSet<string> effectNameHashSet = new HashSet<string>();

            // プレイヤーアイコン
			foreach (BattlePartyVO battlePartyVO in App.core.currentBattleVO.battle_partyVOs)
            {
                foreach (UnitVO unitInfo in battlePartyVO.unitVOs)
                {
                    // dungeon_2dimage_bk
                    // ex: unit_img_code > 1 > icon
                    charChipSet.Add(unitInfo.image_name);
                    // dungeon_battle_effect
                    if (unitInfo.battle_effects != null)
                    {
                        unitInfo.battle_effects.ForEach((e) =>
                        {
                            effectNameHashSet.Add(e.name);
                        });
                    }

                    // bottom_character_info_PartyGroup
                    //ex: unit_img_code > 000 > 010
                    if (unitInfo.in_first_order_party)
                    {
                        // Only units marked in_first_order_party get battle face and face mask
                        // bundles; every unit gets a character chip.
                        bczFaceSet.Add(unitInfo.image_name);
                    }
                }

                // Zero counts as no favorite appearance, so no face icon or mask is requested.
                if (battlePartyVO.favorite_appearance_code != 0)
                {
                    string name = UnitVO.GetImageNameFromAppearanceCode(battlePartyVO.favorite_appearance_code);
                    // sharedasset/dungeon_stage/miscellaneous/face_icons
                    assetBundleNameSet.Add(AssetBundlePaths.face_icon_path + name);
                    // sharedasset/dungeon_stage/miscellaneous/face_icons_mask
                    assetBundleNameSet.Add(AssetBundlePaths.face_icon_mask_path + name);
                }
            }

            // char_chip
            foreach (string charChip in charChipSet)
            {
                if (!loadedAssets.ContainsKey(AssetBundlePaths.char_chip_path + charChip))
                {
                    assetBundleNameSet.Add(AssetBundlePaths.char_chip_path + charChip);
                }
            }

            // bottom_character_info_PartyGroup
            foreach (string bczFace in bczFaceSet)
            {
                // sharedasset/dungeon_stage/miscellaneous/battle_face_s
                if (!loadedAssets.ContainsKey(AssetBundlePaths.battle_face_path + bczFace))
                {
                    assetBundleNameSet.Add(AssetBundlePaths.battle_face_path + bczFace);
                }
                // sharedasset/dungeon_stage/miscellaneous/battle_face_s_mask
                if (!loadedAssets.ContainsKey(AssetBundlePaths.battle_face_mask_path + bczFace))
                {
                    assetBundleNameSet.Add(AssetBundlePaths.battle_face_mask_path + bczFace);
                }
            }

            // enemy
            HashSet<string> monsterSmallIconSet = new HashSet<string>();
            HashSet<string> bossChipSet = new HashSet<string>();

            foreach (EnemyUnitVO enemyInfo in App.core.currentBattleVO.enemy_unitVOs)
            {
                // Only the file name without extension is kept. For example, a chip_path of
                // monsters/m001.png gives m001, which is then prefixed with the icon and chip
                // paths.
                string chipName = System.IO.Path.GetFileNameWithoutExtension(enemyInfo.chip_path);
                // Size "l" puts the enemy in the boss group, which loads a boss chip; any other
                // size loads an enemy chip. Both groups load a small icon.
                if (enemyInfo.size == "l")
                {
                    bossChipSet.Add(chipName);
                }
                else
                {
                    monsterSmallIconSet.Add(chipName);
                }
                // dungeon_battle_effect
                enemyInfo.battle_effects.ForEach((e) =>
                {
                    effectNameHashSet.Add(e.name);
                });
            }

            foreach (string monster in monsterSmallIconSet)
            {
                // sharedasset/dungeon_stage/character/monsters/monster_small_icon
                if (!loadedAssets.ContainsKey(AssetBundlePaths.monster_small_icon_path + monster))
                {
                    assetBundleNameSet.Add(AssetBundlePaths.monster_small_icon_path + monster);
                }
                // sharedasset/dungeon_stage/character/monsters/enemy_chip
                if (!loadedAssets.ContainsKey(AssetBundlePaths.enemy_chip_path + monster))
                {
                    assetBundleNameSet.Add(AssetBundlePaths.enemy_chip_path + monster);
                }
            }

            foreach (string boss in bossChipSet)
            {
                //monster_small_icon は common ではなく monsters にあるため load が必要
                if (!loadedAssets.ContainsKey(AssetBundlePaths.monster_small_icon_path + boss))
                {
                    assetBundleNameSet.Add(AssetBundlePaths.monster_small_icon_path + boss);
                }
                // sharedasset/dungeon_stage/character/monsters/boss_chip
                if (!loadedAssets.ContainsKey(AssetBundlePaths.boss_chip_path + boss))
                {
                    assetBundleNameSet.Add(AssetBundlePaths.boss_chip_path + boss);
                }
            }
            
            // effect
            foreach (string name in effectNameHashSet)
            {
                if (!loadedAssets.ContainsKey(AssetBundlePaths.effect_chip_path + name))
                {
                    assetBundleNameSet.Add(AssetBundlePaths.effect_chip_path + name);
                }
            }

            // ターゲットバック
            foreach (var e in effects.effectNames)
            {
                if (!loadedAssets.ContainsKey(AssetBundlePaths.effect_chip_path + e))
                {
                    assetBundleNameSet.Add(AssetBundlePaths.effect_chip_path + e);
                }
            }

            // スキル
            foreach (var battlePartyVO in App.core.currentBattleVO.battle_partyVOs)
            {
                foreach (var unit in battlePartyVO.unitVOs)
                {
                    if (unit.active_abilities == null) continue;

                    foreach (var ability in unit.active_abilities)
                    {
                        // Ability icon paths are used as bundle names just as they stand, with no
                        // prefix.
                        if (!loadedAssets.ContainsKey(ability.icon_image_path))
                        {
                            assetBundleNameSet.Add(ability.icon_image_path);
                        }
                    }
                }
            }

            charChipSet.Clear();
            bczFaceSet.Clear();
            effectNameHashSet.Clear();
            monsterSmallIconSet.Clear();
            bossChipSet.Clear();

            Debug.logger.LogWarning("BattleAssets", "Count:" + assetBundleNameSet.Count);
            
            // With nothing to load, the callback runs synchronously and the method returns. If
            // onFinish is null, execution goes on and starts the coroutine with an empty list.
            if (assetBundleNameSet.Count == 0 && onFinish != null)
            {
                //ロード不要ならそのままコールバックを呼び出す
                onFinish();
                return;
            }

            float startTime = Time.realtimeSinceStartup;
            // The frame rate is raised for the load and set back to 30 in the completion delegate,
            // which runs whether or not onFinish is given. The load time is logged only when
            // onFinish is given.
            Application.targetFrameRate = 60;
            // ToList hands the coroutine a list separate from the set. loadedAssets is passed as
            // outAssets, the dictionary that GetAsset later reads.
            App.Instance.StartCoroutine(LoadAssetBundlesAsync(assetBundleNameSet.ToList<string>(), loadedAssets,
				delegate {
                Application.targetFrameRate = 30;
                    if (onFinish != null)
                    {
                        onFinish();
                        Debug.logger.LogWarning("BattleAssets", "Load time:" + (Time.realtimeSinceStartup - startTime));
                    }
			}));
        }
		
        /// <summary>
        /// 非同期読み込みを行います
        /// </summary>
        /// <param name="assetBundleNameList">バンドル名リスト</param>
        /// <param name="outAssets">実際に読み込んだAssetをキーとする出力用変数</param>
        /// <param name="callback">終了後のコールバック</param>
        /// <returns>IEnumerator</returns>
        IEnumerator LoadAssetBundlesAsync(List<string> assetBundleNameList, Dictionary<string, Object> outAssets, System.Action callback)
        {
    		// The modal stays up across all batches and is hidden only after the callback has run,
    		// so onFinish executes while the modal is still shown.
    		SceneLoader.Instance.ShowHTTPConnectionModal( "now Loading", true );
			
			// アセット名リストを分ける
    		List<List<string>> assetNames = Jalriren.SceneController.AssetDownloader.DivideAssetNameList( assetBundleNameList );
			
			// キャッシュのロード
			foreach( List<string> list in assetNames) 
			{
        		// Batches from DivideAssetNameList load one after another; each yield waits for
        		// its batch to finish before the next one starts.
        		yield return Jalriren.SceneController.AssetDownloader.LoadAssetBundlesAsyncInternal( list, outAssets );
			}

    		if (callback != null)
    		{
    			callback();
    		}
    		
			SceneLoader.Instance.HideHTTPConnectionModal(false);
		}

		public string GetBattleFieldName()
		{
			// Requires App.core.currentBattleVO to be set. LoadAssetBundle uses this same path
			// both to check loadedAssets and to queue the load.
			return AssetBundlePaths.battle_field_2d_path + App.core.currentBattleVO.image_name;
		}
	}
}
