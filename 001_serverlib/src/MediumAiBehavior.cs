/*
 * Ranking AI whose card play goes through the scripted AI from ai/ai_logic, created lazily and
 * cached. The ranking base class's TryPlayCard is its fallback.
 */
using StarRealms.ScriptedAi;
using UnityEngine;

public class MediumAiBehavior: RankingAiBehavior
{    
    private ScriptedAi mScript = null;
    
    private ScriptedAi Script
    {
        get
        {
            if (mScript == null)
            {
                mScript = new ScriptedAi();
                TextAsset ta = Resources.Load("ai/ai_logic") as TextAsset;
                mScript.LoadFromXml(ta.text);
            }
            return mScript;
        }
    }    
    
    public override bool TryPlayCard()
    {
        ScriptedAiContext ctx = new ScriptedAiContext(ai, delegate() {
            // base here binds to RankingAiBehavior.TryPlayCard rather than this override, so the
            // fallback cannot recurse into the script.
            return base.TryPlayCard();
        });
        return Script.TryPlayCard(ctx);
    }

}
