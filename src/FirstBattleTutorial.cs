/*
 * Tutorial actions for the first battle's bombing tactic. One action fills energy so that the
 * tactic can be afforded, sets a content flag and refreshes the tactic dialog. The other shows a
 * guide panel whose text depends on the bombard count and the region.
 */
using UnityEngine;
using System;
using System.Linq;


// 튜토리얼의 transaction되어야 할 분기를 따로 관리한다. 
public class FirstBattleTutorial : Tutorial
{
    public static string BOMBING_TACTIC = "tu_air-support";
    
    void Start()
    {
        var tacticType = Mode.meta.tacticTypes[BOMBING_TACTIC];
    }

    void Update()
    {

    }
    
    public class FakeBombardTacticActiveAction : Tutorial.Action {
        override public void Execute(object obj) {
            
            var tacticType = Mode.meta.tacticTypes[BOMBING_TACTIC];
            // Energy is set to 100, and the max is raised to at least the tactic's energy cost.
            // For example, a max of 50 and a cost of 80 give a max of 80, and a larger max is kept
            // as it is.
            Mode.me.force.energy.current = 100;
            Mode.me.force.energy.max = Mathf.Max(Mode.me.force.energy.max, tacticType.energy);
            ContentsConfig.firstTutorialBombard = true;

            ObjectTag.BroadcastMessage(ObjectType.Dialog, "tactic", "RefreshAll");
        }
    }
    
    public class TutorialBombardGuideAction : Tutorial.GuideAction {
        public TutorialBombardGuideAction(string _langTxt, string _spriteName, guide_panel.NPCType _npcType) : base(_langTxt, _spriteName, _npcType)
        {
        }
        public override void Execute(object obj)
        {
            // A count of zero selects the first guide text, and any other count selects the
            // second. When Util.IsUS() is false, the "_ger" variant of each key is used.
            if (ContentsValue.firstTutorialBombardCount == 0)
            {
                langTxt = !Util.IsUS() ? "text_guide_first_tutorial_bombard_ger" : "text_guide_first_tutorial_bombard";
            }
            else
            {
                langTxt = !Util.IsUS() ? "text_guide_first_tutorial_bombard_ger2" : "text_guide_first_tutorial_bombard2";
            }

            guide_panel guidePanel = Util.AddGuidePanel(langTxt, spriteName);
            guidePanel.SetNPCType(npcType);
        }
    }
}
