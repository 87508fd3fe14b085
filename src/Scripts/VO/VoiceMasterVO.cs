/*
 * Describes voice lines and provides static helpers that pick one and load it. PickVoice filters
 * App.core.voiceMasterDic by kind and kind_value, chooses an NPC at random from those allowed on
 * the home screen unless a code is given, then chooses one of that NPC's lines at random.
 * LoadVoice and LoadVoiceAndNpcGameObject call PickVoice, then request the voice asset (and, in
 * the second, the NPC face scene) through SceneLoader. They can wrap the load in a connection
 * modal and pass the picked row to callbacks.
 */
using System.Collections.Generic;
using System;
using UniRx;
using UnityEngine;
using UniLinq;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO {
  [Serializable]
  public class VoiceMasterVO {

    public static Dictionary<string, int> SceneNameToCategory = new Dictionary<string, int>{
      {"Garden",1},
      {"SoloBattle",2},
      {"UnitMenu",3}
    };

    /// <summary>
    /// Values are grouped by hundreds and each member counts up from the one before it.
    /// DURING_IN_SHOP is 102 and PRODUCE is 203, so kind compares against these through an int
    /// cast.
    /// </summary>
    public enum KIND_ENUM {
      //ガーデン
      TITLE_MOVIE = 1,
      ON_TAP_GO_EXPEDITION_BUTTON,
      START_BATTLE,
      WIN_BATTLE,
      LOSE_BATTLE,
      SURRENDER_BATTLE,
      JOB_LEVEL_UP,
      ENHANCEMENT_LEVEL_UP,
      EVOLVE ,
      PLAYER_RANK_UP,
      LOGIN ,
      ON_OPEN_QUEST_WINDOW ,
      COMPLETE_QUEST ,
      DURING_DL ,
      LOGIN_BONUS ,
      ON_OPEN_PRESENT_WINDOW ,
      RECEIVE_PRESENT ,
      ETC ,
      TITLE_CALL ,

      //ショップ
      ON_ENTER_SHOP = 101,
      DURING_IN_SHOP,
      BUY ,

      //式鍛冶屋
      ON_ENTER_FACTORY = 201 ,
      DURING_IN_FACTORY ,
      PRODUCE
    }

    public int code;
    public int category;
    public int kind;
    public int kind_value;
    public int npc_code;
    public string label;
    public string message;

    public VoiceMasterVO() {
    }

    public string voice_path{
      get {
        return AssetBundlePaths.system_voice_path + label;
      }
    }

    public NpcMasterVO npcMaster{
      get {
        return App.core.npcMasterDic[npc_code];
      }
    }

    public static void LoadVoice(int kind , int kindValue = 0 , int npcCpde = 0 , Action<VoiceMasterVO> onLoadCallBack = null,bool showModal = true ){
      if( showModal )SceneLoader.Instance.ShowHTTPConnectionModal("now Loading" , true , null);
      // The row is picked before loading starts, so the callback receives the row chosen at call
      // time.
      var pickedVoice = PickVoice(kind,kindValue,npcCpde);
      var imagePathToload = new List<string>();
      imagePathToload.Add(pickedVoice.voice_path);
      SceneLoader.Instance.LoadAssetBundlesAsync( imagePathToload , 
        (Dictionary<string,UnityEngine.Object> assets )=>{

          // The callback runs before the modal is hidden. The loaded asset dictionary is not
          // passed on.
          if( onLoadCallBack != null) onLoadCallBack.Invoke(pickedVoice);
          if( showModal ) SceneLoader.Instance.HideHTTPConnectionModal(false);
        }
      );
    }

    public static VoiceMasterVO LoadVoiceAndNpcGameObject( int kind , int kindValue = 0, int npcCode = 0 , int emotion = 1  , Action<VoiceMasterVO , GameObject> onLoadCallBack = null , Action<string> messageSetCallBack = null , bool showModal = true){
      if( showModal ) SceneLoader.Instance.ShowHTTPConnectionModal("now Loading" , true , null);
      var pickedVoice = PickVoice(kind,kindValue,npcCode);
      var pickedNpc = pickedVoice.npcMaster;
      var imagePathToload = new List<string>();
      imagePathToload.Add(pickedVoice.voice_path);
      // FaceScenePath(emotion) serves both as the load path and as the key read back from assets,
      // so both calls must yield the same string.
      imagePathToload.Add(pickedNpc.FaceScenePath(emotion));
      SceneLoader.Instance.LoadAssetBundlesAsync( imagePathToload , 
        (Dictionary<string,UnityEngine.Object> assets )=>{
          if( onLoadCallBack != null){
            var npcObject = (GameObject)assets[pickedNpc.FaceScenePath(emotion)];
            onLoadCallBack.Invoke(pickedVoice , npcObject);
          }
          if( showModal ) SceneLoader.Instance.HideHTTPConnectionModal(false);
        }
      );

      // Runs right after the load is requested, possibly before the asset callback fires. The
      // returned row is the same one given to both callbacks.
      if( messageSetCallBack != null){
        messageSetCallBack.Invoke(pickedVoice.message);
      }
      return pickedVoice;
    } 

    public static VoiceMasterVO PickVoice( int kind , int kindValue = 0 , int npcCode = 0 ){
      //この条件に中にある物からランダム抽選。NPC指定されていたらそいつ。
      List<VoiceMasterVO> matchVOs = Core.App.core.voiceMasterDic.Values.Where(vo => vo.kind == kind && vo.kind_value == kindValue ).ToList();

      //そのことなる NPCリスト
      var voice_NpcCodes = matchVOs.Select(vo=>vo.npc_code).Distinct().Where(code=>App.core.playerVO.npcAbleToApperHome(code)).ToList();
      var pickedNpcCode = npcCode;
      // 0 means a random choice. A nonzero code is used as given, without checking it against the
      // allowed list.
      if( npcCode == 0 ){
        // Unity's integer Random.Range excludes its maximum, so three NPCs give index 0, 1 or 2.
        pickedNpcCode = voice_NpcCodes[ UnityEngine.Random.Range(0, voice_NpcCodes.Count )];  
      }
      var pickedNpc = Core.App.core.npcMasterDic[pickedNpcCode];
      var npcVoices = matchVOs.Where( vo => vo.npc_code == pickedNpcCode).ToList();
      // Each line of the chosen NPC for this kind and kind_value is equally likely.
      var pickedVoice = npcVoices[UnityEngine.Random.Range(0,npcVoices.Count)];        
      return pickedVoice;
    }
  }
}
