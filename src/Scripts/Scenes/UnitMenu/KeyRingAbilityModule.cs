/*
 * Lists the passive abilities of a key ring: an owned ring through its list of ability codes, or a
 * catalogue entry through its two ability codes. Both paths collect master records, then
 * SetAdditionalAbilityText splits each description on commas, pulls a name, a number and a
 * trailing unit from each part, and merges parts with the same name by adding their numbers.
 * CreateAbilityList then clears the content below its first child and adds one text row per merged
 * entry, or a single "なし" row when there are none.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Jalriren.Core;
using Jalriren.VO;
using Scenes.Produce;
using UnityEngine;
using UnityEngine.UI;


namespace Scenes.UnitMenu
{
	public class KeyRingAbilityModule : MonoBehaviour
	{
		//-------------------------------------------
		//
		// インスペクタから入力
		//
		//-------------------------------------------
		[SerializeField]
		GameObject _abilityTextPrefab;

		[SerializeField]
		Transform _abilityList;

		//-------------------------------------------
		//
		// メソッド
		//
		//-------------------------------------------

		//アビリティ表示(キーリングリスト)
		public void SetAbility(KeyRingVO keyRingVO)
		{
            // The list content's position is reset before the rows are rebuilt.
            _abilityList.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            List<PassiveAbilityMasterVO> passiveAbilityList = new List<PassiveAbilityMasterVO>();
			foreach (int _passiveAbilityCode in keyRingVO.passiveAbilityCodes)
			{
				PassiveAbilityMasterVO passiveAbilityMasterVO = App.core.passiveAbilityMasterDic[_passiveAbilityCode];

				if (passiveAbilityMasterVO != null)
				{
					passiveAbilityList.Add(passiveAbilityMasterVO);
				}
			}

			Dictionary<string, KeyRingAbilityText> additionalAbilityText = SetAdditionalAbilityText(passiveAbilityList);

			CreateAbilityList(_abilityList, _abilityTextPrefab, additionalAbilityText);
		}

		//アビリティ表示(キーリング図鑑)
		public void SetAbility(KeyRingMasterVO keyRingMasterVO)
		{
            _abilityList.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            List<PassiveAbilityMasterVO> passiveAbilityList = new List<PassiveAbilityMasterVO>();
			// Here a missing code is skipped with ContainsKey; if both codes are the same, the
			// record is added twice and its values are summed.
			if(App.core.passiveAbilityMasterDic.ContainsKey(keyRingMasterVO.first_passive_ability_code))
			{
				passiveAbilityList.Add(App.core.passiveAbilityMasterDic[keyRingMasterVO.first_passive_ability_code]);
			}
			if(App.core.passiveAbilityMasterDic.ContainsKey(keyRingMasterVO.second_passive_ability_code))
			{
				passiveAbilityList.Add(App.core.passiveAbilityMasterDic[keyRingMasterVO.second_passive_ability_code]);
			}
    
			Dictionary<string, KeyRingAbilityText> additionalAbilityText = SetAdditionalAbilityText(passiveAbilityList);

			CreateAbilityList(_abilityList, _abilityTextPrefab, additionalAbilityText);
		}

        //-------------------------------------------
        //
        // ディクショナリ作成(キーリング画面当用)
        //
        //-------------------------------------------

        Dictionary<string, KeyRingAbilityText> SetAdditionalAbilityText(List<PassiveAbilityMasterVO> passiveAbilityMasterVOs)
        {
            Dictionary<string, KeyRingAbilityText> abilityDictionary = new Dictionary<string, KeyRingAbilityText>();

            // Removes every character except digits and dots, leaving the numeric part of a
            // detail.
            Regex regex = new Regex(@"[^0-9.]");

            foreach (PassiveAbilityMasterVO passiveAbilityMasterVO in passiveAbilityMasterVOs)
            {
                string[] abilityDetails = passiveAbilityMasterVO.description.Split(',');

                foreach (string abilityDetail in abilityDetails)
                {
                    string strDoubleValue = regex.Replace(abilityDetail, string.Empty);
                    // The name is everything before the first occurrence of the numeric run, with
                    // spaces removed, so the digits and dots must form one contiguous run in the
                    // detail: "Speed 10%" gives number "10" and name "Speed". A detail with no
                    // digits gives an empty number, IndexOf returns 0 and the name becomes empty.
                    string name_key = abilityDetail.Substring(0, abilityDetail.IndexOf(strDoubleValue)).Replace(" ", string.Empty);
                    string variantName = "";
                    // Names found in PassiveAbilityMasterVO.variantList are replaced by their
                    // mapped name, so differently written names can merge under one key.
                    if (PassiveAbilityMasterVO.variantList.TryGetValue(name_key, out variantName))
                    {
                        name_key = variantName;
                    }

                    //総スタミナの表示のみ省略の関係で抽出名が変化する事に注意
                    if (abilityDictionary.ContainsKey(name_key))
                    {
                        //値を加算する
                        float dValue;
                        // A number that fails to parse, such as an empty string, adds nothing; the
                        // first entry's unit is kept either way.
                        if (float.TryParse(strDoubleValue, out dValue))
                        {
                            abilityDictionary[name_key].value += dValue;
                        }
                    }
                    else
                    {
                        //キーと単位の抽出
                        float value;
                        KeyRingAbilityText abilityText = new KeyRingAbilityText();
                        if (float.TryParse(strDoubleValue, out value))
                        {
                            abilityText.value = value;
                        }

                        int number;
                        // Walks back from the last character while it is not a single digit,
                        // widening the unit to the whole tail each step, and stops at the first
                        // digit. "Speed 10%" gives unit "%", and a detail that ends in a digit
                        // leaves the unit unset.
                        for (int i = 1; i < (abilityDetail.Length + 1); ++i)
                        {
                            if (!Int32.TryParse(abilityDetail.Substring(abilityDetail.Length - i, 1), out number))
                            {
                                abilityText.unit = abilityDetail.Substring(abilityDetail.Length - i);
                                continue;
                            }
                            break;
                        }

                        abilityDictionary.Add(name_key, abilityText);
                    }
                }
            }

            return abilityDictionary;
        }


        void CreateAbilityList(Transform content, GameObject prefab, Dictionary<string, KeyRingAbilityText> abilityDictionary)
        {
            // Child 0 is kept and every later child is removed; DestroyImmediate lowers childCount
            // at once, whereas Destroy waits until the end of the frame and this loop would never
            // end.
            while (content.childCount > 1)
            {
                DestroyImmediate(content.GetChild(1).gameObject);
            }

            if (abilityDictionary.Count == 0)
            {
                string none = "なし";
                GameObject obj = Instantiate(prefab);
                obj.GetComponent<Text>().text = none;
                obj.SetActive(true);
                obj.transform.SetParent(content, false);
            }

            foreach (KeyValuePair<string, KeyRingAbilityText> text_data in abilityDictionary)
            {
                // Name, value and unit are joined with no separator, so "Speed", 10 and "%" give
                // "Speed10%"; two parts of 10 and 5 under one name show as 15.
                string text = text_data.Key + text_data.Value.value.ToString() + text_data.Value.unit;
                GameObject obj = Instantiate(prefab);
                obj.GetComponent<Text>().text = text;
                obj.SetActive(true);
                obj.transform.SetParent(content, false);
            }
		}
    }
}
