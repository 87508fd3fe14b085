/*
 * Registers battle effects by name and resolves each one to a MovieClipAsset prefab, which
 * BattleAssets must already have loaded under effect_chip_path. Load collects effect names from a
 * BattleVO's player battle units, party units and enemies, skipping names already registered.
 * LoadOtherEffect adds the fixed effectNames, which BattleAssets.LoadAssetBundle also queues for
 * loading.
 */
using System;
using System.Collections.Generic;

using Jalriren.Util;

using UnityEngine;

using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.SwfMovieClip;
using Jalriren.VO;

namespace Jalriren.Battle
{
	public class BattleEffects
	{
        public readonly string[] effectNames = new string[] {
              "00_enemystance"
            , "00_magic"
            , "00_ws"
            , "hp_auto_recovery"
            , "mp_auto_recovery"
        };
		
		List<BattleEffect> _list = new List<BattleEffect>(); 

		public BattleEffects()
		{
		}

		public void Load( BattleVO battleVO )
		{
			if (battleVO == null) throw new Exception("[BattleEffects.Load] battle == null");
			
			if( battleVO.p_battle_unitVOs != null )
			{
				battleVO.p_battle_unitVOs.ForEach( LoadUnitAssets );
			}

			if (battleVO.battle_partyVOs != null)
			{
				foreach( BattlePartyVO partyVO in battleVO.battle_partyVOs )
				{
					partyVO.unitVOs.ForEach( LoadUnitAssets );
				}			
			}
			
			if( battleVO.p_battle_unitVOs != null )
			{
				battleVO.p_battle_unitVOs.ForEach( LoadUnitAssets );
			}
			
			if( battleVO.enemy_unitVOs != null )
			{
				battleVO.enemy_unitVOs.ForEach( LoadUnitAssets );
			}
		}
		
		public void LoadOtherEffect()
		{
			foreach( string name in effectNames )
			{
				// Added without the Find check, so a name already collected by Load gets a second
				// entry; Find returns the earlier one.
				Add( name );
			}
		}

		public void Clear()
		{
			if( _list == null ) return;
			
			// Entries stay in the list with their fields set to null, so Find no longer matches
			// them by name.
			_list.ForEach( e => e.Clear() );
		}

		public BattleEffect Find( string effectName )
		{
			return _list.Find( x => x.effectName ==  effectName );
		}
		
		public void Add( string effectName )
		{
			_list.Add( new BattleEffect( effectName ) );
		}

		// 効果画像登録
		void LoadUnitAssets( UnitVOBase unit )
		{
			if( unit.battle_effects == null ) return;
			
			unit.battle_effects.ForEach(
				e => {
					if( Find( e.name ) == null )
					{
						Debug.Log( "ADD EFFECT [" + e.name + "]" );
						Add( e.name );
					}
				} );
		}
	}

	public class BattleEffect
	{
		public string effectName{ get; private set; }
		public MovieClipAsset asset{ get; private set; }
		public string se{ get; private set; }
		
		public BattleEffect( string a_name )
		{
			Initialize( a_name );
		}
		
		public void Clear()
		{
			this.asset = null;
			this.effectName = null;
			this.se = null;
		}

		public void Initialize( string a_name )
		{
			// An empty name throws, with the name itself as the parameter name; a null name fails
			// on Length first.
			if(a_name.Length <= 0) throw new ArgumentNullException( a_name );
			
			var path = AssetBundlePaths.effect_chip_path + a_name;
			// Requires BattleAssets to hold this path. Otherwise the error below is logged and
			// effectName, asset and se stay null, so Find cannot match this entry.
			var prefab = BattleAssets.Instance.GetAsset<GameObject>(path);
			if (prefab != null)
			{
				asset = prefab.GetComponent<MovieClipAsset>();
				// The sound effect name is derived by prefix; for example, 00_magic gives
				// se_00_magic.
				se = "se_" + a_name;
                effectName = a_name;
			}
			else {
				Utils.LogError( "Battle effect prefab is not found!: " + path );
			}
		}
	}
}
