/*
 * Groups an event's banner image, NPC line and code, event item with its count, period strings and
 * region flag with the QuestVO entries that belong to it.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Jalriren.VO
{
    public class EventQuestVO
    {
        public string banner_img_path;
        public string npc_serif;
        public int npc_code;
        public int event_item_num;
        public ItemVO event_item_vo;
        public string receiving_period_value;
        public string event_to_value;
        public bool event_region_flg;
        public List<QuestVO> quest_list;
    }
}
