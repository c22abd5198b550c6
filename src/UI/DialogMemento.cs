/*
 * Keeps per-dialog scroll state. For each tag it stores MAX_INDEX slots of drag rate and drag
 * position, plus the index of the currently selected slot. ResetMemento creates a tag's entry on
 * first use and selects or writes a slot, and GetMemento hands back a copy of the selected slot.
 * All the memento methods do nothing, or return INVALID_INDEX and null, while
 * ContentsConfig.firstTutorialBattle is set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UI {
    public class DialogDragInfo
    {
        public float last_drag_rate;							    //	the scroll lookup pos
        public Vector3 last_drag_position;

        public DialogDragInfo()
        {
            last_drag_rate = 0.0f;
			last_drag_position = Vector3.zero;
        }
    }

    public class DialogMemento
    {
        public const int MAX_INDEX = 10;
        public const int INVALID_INDEX = -1;

        /// <summary>
        /// Keys are added to this dictionary and to seletedDict together in ResetMemento(tag), so a
        /// tag present in one is present in the other.
        /// </summary>
        private Dictionary<string, DialogDragInfo[]> mementoDict;         //	dialog name별로 저장
        private Dictionary<string, int> seletedDict;

        public DialogMemento()
        {
            mementoDict = new Dictionary<string, DialogDragInfo[]>();
            seletedDict = new Dictionary<string, int>();
        }

        public void ResetMemento(string tag)
        {
            // 볼륨 조정 튜토리얼 진행 중에는 메멘토 사용하지 않는다 손이 엇나가는 문제
            if (ContentsConfig.firstTutorialBattle)
                return;

            // A new tag gets INVALID_INDEX and MAX_INDEX fresh slots. An existing tag is left as
            // it is, so calling this again never clears saved slots.
            if (mementoDict.ContainsKey(tag) == false)
            {
                seletedDict.Add(tag, INVALID_INDEX);
                DialogDragInfo[] add_dragInfo = new DialogDragInfo[MAX_INDEX];
                for (int i = 0; i < MAX_INDEX; ++i)
                    add_dragInfo[i] = new DialogDragInfo();

                mementoDict.Add(tag, add_dragInfo);
            }
        }

        public void ResetMemento(string tag, int index)
        {
            // 볼륨 조정 튜토리얼 진행 중에는 메멘토 사용하지 않는다 손이 엇나가는 문제
            if (ContentsConfig.firstTutorialBattle)
                return;

            // Indices at or above MAX_INDEX are ignored.
            if (MAX_INDEX <= index)
                return;

            if (mementoDict.ContainsKey(tag))
            {
                seletedDict[tag] = index;
            }
            else
            {
                // For an unknown tag the entry is only created and the index is not selected. The
                // selection stays INVALID_INDEX until a later call.
                ResetMemento(tag);
            }
        }

        public void ResetMemento(string tag, float drag_rate, Vector3 drag_pos)
        {
            // 볼륨 조정 튜토리얼 진행 중에는 메멘토 사용하지 않는다 손이 엇나가는 문제
            if (ContentsConfig.firstTutorialBattle)
                return;

            ResetMemento(tag);

            // If no slot was ever selected the index is INVALID_INDEX, and there is no slot to
            // store into.
            int index = seletedDict[tag];
            if (index == INVALID_INDEX)
                return;
            DialogDragInfo[] ddi = mementoDict[tag];
            ddi[index].last_drag_rate = drag_rate;
            ddi[index].last_drag_position = drag_pos;
        }

        public void GetMemento(string tag, out int index, out DialogDragInfo draginfo)
        {
            // 볼륨 조정 튜토리얼 진행 중에는 메멘토 사용하지 않는다 손이 엇나가는 문제
            if (ContentsConfig.firstTutorialBattle)
            {
                index = INVALID_INDEX;
                draginfo = null;
                return;
            }

            if (mementoDict.ContainsKey(tag) == false)
            {
                ResetMemento(tag);
            }

			DialogDragInfo[] ddi = mementoDict[tag];
            index = seletedDict[tag];

            // A new copy is returned, so changing it does not change the stored slot. With no slot
            // selected, the copy holds a zero rate and a zero position.
            draginfo = new DialogDragInfo();
            if (index != INVALID_INDEX)
            {
                draginfo.last_drag_position = ddi[index].last_drag_position;
                draginfo.last_drag_rate = ddi[index].last_drag_rate;
            }
        }

        /// <summary>
        /// With a build dialog anchor that has a building, the name is the tag, a hyphen, then the
        /// building type's name; otherwise the tag comes back unchanged. The warning logs the label
        /// text, not the type name.
        /// </summary>
        public string GetDlgName(string tag, MonoBehaviour mon)
        {
            _dialog_build_dialog_Anchor anchor = mon.GetComponent<_dialog_build_dialog_Anchor>();
            if (null != anchor && null != anchor.building)
            {
                Debug.LogWarning("*** GetDlgName : " + tag + "-" + anchor.Dialog_NameLabel.text);
                return tag + "-" + anchor.building.Type.Name;
            }
            Debug.LogWarning("*** GetDlgName : " + tag);
            return tag;
            
        }
    }
}
