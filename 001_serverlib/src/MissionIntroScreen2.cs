/*
 * Drives the mission briefing for one chapter. Start deserializes the chapter XML, SetHardMode
 * picks the normal or hard level list, LoadChapter builds one button per level, and
 * SelectMissionLevel loads that level's XML. Every view of a level (story, rules, both deck
 * screens and challenges) is flattened into mScenes as page/subpage pairs, and Next and Prev step
 * through that list with wrap-around. AcceptMission leaves either for gambit selection or straight
 * into the level.
 */
using UnityEngine;
using UnityExtensions;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class MissionButtonInfo {
    public string buttonName;
    public Texture2D normalTexture;
    public Texture2D lockedTexture;
}

/// <summary>
/// One level entry from the chapter XML. An absent prereq attribute deserializes as null, which
/// makes the level always accessible.
/// </summary>
public class LevelInfo {
    [XmlAttribute("button")]
    public string buttonName;
    [XmlAttribute("prereq")]
    public string prereq;
    [XmlAttribute("name")]
    public string level;
}
[XmlRoot("chapter")]
public class ChapterInfo {
    [XmlAttribute("title")]
    public string title;
    [XmlArray("normal")]
    [XmlArrayItem("level")]
    public List<LevelInfo> NormalLevels;
    [XmlArray("hard")]
    [XmlArrayItem("level")]
    public List<LevelInfo> HardLevels;
}

/// <summary>
/// One step of the briefing: page picks the GuiElement in pages (0 story, 1 rules, 2 player deck, 3
/// AI deck, 4 challenges), and subpage picks the entry within it.
/// </summary>
public class Scene {
    public int page;
    public int subpage;
}

[Serializable]
public class AchievementLine {
    public GuiLabel label;
    public GameObject star;

}

public class MissionIntroScreen2 : StartMenuScreen {
    /// <summary>
    /// Read in Start to name the chapter resource, the backdrop texture and the hard-mode
    /// preference key, and read by AcceptMission to decide whether gambits can be chosen.
    /// </summary>
    public static string ChapterName = "chapterone";
    private ChapterInfo mChapterInfo;
    private LevelInfo[] mLevels;
    public MissionButtonInfo[] buttonInfo;
    public GameObject missionButtonPrefab;
    public GuiElement missionButtonRow;

    /// <summary>
    /// Rebuilt for every level in LoadMissionLevel; the deck screens append their own entries to it
    /// through SetPages.
    /// </summary>
    private List<Scene> mScenes = new List<Scene>();

    private int mSelPageIdx;
    private int mSelSceneIdx;

    private string[] mStoryText;
    private int mSelStoryIdx;

    private string[] mRulesText;
    private int mSelRulesIdx;

    public Color selectedButtonTint = Color.white;

    public GuiElement[] pages;
    public MissionIntroPlayerScreen playerScreen;
    public MissionIntroPlayerScreen aiScreen;
    public GuiElement mainBox;
    public GuiLabel chatperTitleLabel;
    public GuiLabel headerLabel;
    public GuiLabel header2Label;
    public GuiLabel screen2SubHeader;
    public GuiLabel synopsisLabel;
    public GuiLabel storyLabel;
    public GuiLabel rulesLabel;
    public GuiLabel aiLabel;
    public GuiButton rulesScroller;
    public GameObject nextButton;
    public GameObject prevButton;
    public GuiButton acceptButton;
    public GuiImage lockIcon;
    public GuiLabel lockLabel;
    public GuiButton difficultyButton;
    public GuiElement[] coloredElements;
    public Color normalColor = Color.blue;
    public Color hardColor = Color.red;
    public string normalModeText;
    public string hardModeText;
    public string normalModeStyle;
    public string hardModeStyle;

    public GuiLabel achievementsHeader;
    public AchievementLine[] achievementLines;

    GameObject[] mMissionButtons;
    public GuiLabel subheadText;    // used for coloring
    /// <summary>
    /// Kept across LoadChapter calls, so toggling difficulty reloads the same index in the other
    /// level list.
    /// </summary>
    int mSelLevelIdx;
    /// <summary>
    /// Created in Start with a per-chapter key and must exist before SetHardMode or LoadChapter
    /// runs.
    /// </summary>
    BoolPrefBackedVar mHardMode;

    public AudioSource narratorAudio;

    /// <summary>
    /// Hard mode is refused unless the main package is purchased. The value is then stored, the
    /// difficulty button and colored elements are restyled, and the chapter is reloaded so the
    /// level list matches the mode.
    /// </summary>
    private void SetHardMode(bool v, bool selectHighest) {
        if(v && !Registration.Instance.IsPurchase(PackageNames.MainPackage)) {
            v = false;
        }
        mHardMode.Value = v;
        if(mHardMode.Value) {
            difficultyButton.text = hardModeText;
            difficultyButton.guiStyleName = hardModeStyle;
            subheadText.OverrideColor = hardColor;
            Array.ForEach(coloredElements, (c) => { c.GuiColor = hardColor; });
        } else {
            difficultyButton.text = normalModeText;
            difficultyButton.guiStyleName = normalModeStyle;
            subheadText.OverrideColor = normalColor;
            Array.ForEach(coloredElements, (c) => { c.GuiColor = normalColor; });
        }
        LoadChapter(selectHighest);
    }

    private void ToggleDifficulty() {
        SetHardMode(!mHardMode.Value, false);
    }

    private void SelectPage(int idx) {
        for(int page = 0; page < pages.Length; ++page) {
            pages[page].gameObject.SetActive(false);
        }
        mSelPageIdx = idx;
        pages[mSelPageIdx].gameObject.SetActive(true);
    }

    /// <summary>
    /// Wraps in both directions: with 10 scenes, -1 becomes 9 and 10 becomes 0. mScenes always has
    /// at least the challenges scene once a level is loaded.
    /// </summary>
    private void SelectScene(int idx) {
        if(idx < 0)
            idx = mScenes.Count + idx;
        idx = idx % mScenes.Count;
        mSelSceneIdx = idx;

        Scene scene = mScenes[mSelSceneIdx];

        SelectPage(scene.page);
        // Page 4 has no subpages, so only the page switch applies to it.
        switch(scene.page) {
        case 0: SelectStoryPage(scene.subpage); break;
        case 1: SelectRulesPage(scene.subpage); break;
        case 2: playerScreen.SelectPage(scene.subpage); break;
        case 3: aiScreen.SelectPage(scene.subpage); break;
        }
    }

    private void SelectScene(string idx) {
        int s;
        if(int.TryParse(idx, out s)) {
            SelectScene(s);
        }
    }

    public void NextPage() {
        SelectScene(mSelSceneIdx + 1);
    }

    public void PrevPage() {
        SelectScene(mSelSceneIdx - 1);
    }

    /// <summary>
    /// Joins the nodes' text with newlines only between entries; an empty list gives an empty
    /// string.
    /// </summary>
    private string catstr(XmlNodeList l) {
        string ret = string.Empty;
        foreach(XmlNode xn in l) {
            if(ret.Length > 0)
                ret += "\n";
            ret += xn.InnerText;
        }
        return ret;
    }

    private string[] strarr(XmlNodeList l) {
        List<string> strs = new List<string>();
        foreach(XmlNode xn in l) {
            strs.Add(xn.InnerText);
        }
        return strs.ToArray();
    }

    private void SelectStoryPage(int idx) {
        mSelStoryIdx = idx;
        storyLabel.text = mStoryText[mSelStoryIdx];
    }

    private void NextStory() {
        SelectStoryPage((mSelStoryIdx + 1) % mStoryText.Length);
    }

    private bool HasMoreStory() {
        return mSelStoryIdx < (mStoryText.Length - 1);
    }

    private void SelectRulesPage(int idx) {
        mSelRulesIdx = idx;
        rulesLabel.text = mRulesText[mSelRulesIdx];
        rulesScroller.enabled = false;
    }

    private void NextRules() {
        SelectRulesPage((mSelRulesIdx + 1) % mRulesText.Length);
    }

    private bool HasMoreRules() {
        return mSelRulesIdx < (mRulesText.Length - 1);
    }

    /// <summary>
    /// Linear search by name; it logs a warning and returns null when no entry matches.
    /// </summary>
    private MissionButtonInfo GetBtnInfo(string s) {
        foreach(MissionButtonInfo info in buttonInfo) {
            if(info.buttonName == s)
                return info;
        }
        Debug.LogWarning("Unable to find btninfo=" + s);
        return null;
    }

    /// <summary>
    /// Each node must carry qty and name attributes, and qty is parsed with Convert.ToInt32, so a
    /// non-numeric value throws.
    /// </summary>
    private CardPage LoadCardPage(string name, XmlNodeList nodes) {
        List<CardQty> l = new List<CardQty>();
        foreach(XmlNode n in nodes) {
            l.Add(new CardQty {
                qty = System.Convert.ToInt32(n.Attributes["qty"].Value),
                card = n.Attributes["name"].Value
            });
        }
        return new CardPage { pageName = name, cards = l.ToArray() };
    }

    /// <summary>
    /// Fills one deck screen from a player node and passes it the shared mScenes list, so its pages
    /// become scenes under pagenum. headerLabel must already hold the level header, because its
    /// text before the first colon prefixes the player name.
    /// </summary>
    private void SetupPlayerScreen(XmlNode player, MissionIntroPlayerScreen screen, int pagenum) {
        GuiLabel authLabel = screen.authLabel;

        int auth = XmlUtils.GetIntAttr(player, "authority", 50);
        authLabel.text = auth.ToString();

        string mhTxt = headerLabel.text.Split(':')[0];
        screen.playerNameLabel.text = string.Format("{0}: {1}'s Starting Deck", mhTxt, player.Attributes["name"].Value);

        string avatar = XmlUtils.GetXmlAttr(player, "avatar", "Brain World");
        Texture2D tex = Resources.Load("avatar/" + avatar) as Texture2D;
        screen.avatarImage.texture = tex.ToGuiTexture();

        // There are three deck cases. No deck node gives a built-in deck of 2 Viper and 8 Scout, a
        // deck with card children lists those cards, and a deck node without cards shows an empty
        // Special Deck page.
        List<CardPage> pages = new List<CardPage>();
        if(player.SelectSingleNode("deck") == null) {
            pages.Add(new CardPage {
                pageName = "Starting Deck",
                cards = new CardQty[] {
                    new CardQty{qty=2, card="Viper"},
                    new CardQty{qty=8, card="Scout"},
                }
            });
        } else if(player.SelectNodes("deck/card").Count > 0) {
            pages.Add(LoadCardPage("Starting Deck", player.SelectNodes("deck/card")));
        } else {
            pages.Add(new CardPage {
                pageName = "Special Deck",
                cards = new CardQty[] { }
            });
        }

        if(player.SelectSingleNode("bases") != null) {
            XmlNodeList l = player.SelectNodes("bases/card");
            pages.Add(LoadCardPage("Cards in Play", l));

            // handle starting gambits
            if(Registration.Instance.IsPurchase(PackageNames.GambitsExpansion) && XmlUtils.GetAttr(player, "ai", string.Empty) == string.Empty) {
                List<string> baseNames = new List<string>();
                for(int i = 0; i < l.Count; ++i) {
                    baseNames.Add(XmlUtils.GetAttr(l.Item(i), "name", string.Empty));
                }
                Hashtable args = InitArgs.Get(typeof(SelectGambitScript), false);

                if(args != null) {
                    args.Add("bases", baseNames);
                }
            }
        }

        screen.SetPages(pages.ToArray(), mScenes, pagenum);
    }

    /// <summary>
    /// Rebuilds mScenes in display order: story paragraphs, rules paragraphs, player deck pages, AI
    /// deck pages, then one challenges scene. It ends by showing scene 0.
    /// </summary>
    private void LoadMissionLevel(string level, bool accessible) {
		Debug.Log("Loading mission level " + level);
		mScenes = new List<Scene> ();

		string text = AppUtils.LoadTextResource(level, "xml");

		XmlDocument doc = new XmlDocument ();
		doc.LoadXml (text);
		doc.Normalize ();

		mStoryText = strarr (doc.SelectNodes ("level/cutscene/story/p"));
		for (int i=0; i < mStoryText.Length; ++i) {
			mScenes.Add (new Scene {
				page = 0,
				subpage = i
			});
		}
		SelectStoryPage (0);

		mRulesText = strarr (doc.SelectNodes ("level/cutscene/rules/p"));
		// A level without rules paragraphs still gets one default rules page, so the rules page
		// always has a scene.
		if (mRulesText.Length == 0) {
			mRulesText = new string[] {
				"Standard Star Realms rules apply. Defeat your opponent to advance."
			};
		}
		for (int i = 0; i < mRulesText.Length; ++i) {
			mScenes.Add (new Scene { page = 1, subpage = i });
		}
		SelectRulesPage (0);
		synopsisLabel.text = catstr (doc.SelectNodes ("level/cutscene/synopsis/li"));

        // The header must contain a colon: the part before it prefixes several labels, and the
        // part after it becomes the sub-header.
        headerLabel.text = doc.SelectSingleNode ("level/cutscene").Attributes ["header"].Value;
        // The split array is passed as the whole format argument list, so {0} is the text before
        // the first colon.
        header2Label.text = string.Format ("{0}: MISSON BRIEFING", headerLabel.text.Split (':'));
        screen2SubHeader.text = headerLabel.text.Split (':') [1];

		// Reset for every level, before SetupPlayerScreen adds this level's bases.
		InitArgs.Set (typeof(SelectGambitScript), new Hashtable ());

		// The AI is the first player with an ai attribute and the human is the first without one.
		// headerLabel is already set, which SetupPlayerScreen needs.
		XmlNode aiNode = doc.SelectSingleNode ("level/player[@ai]");
		aiLabel.text = aiNode.Attributes ["name"].Value;

		SetupPlayerScreen (doc.SelectSingleNode ("level/player[not(@ai)]"), playerScreen, 2);
		SetupPlayerScreen (aiNode, aiScreen, 3);

		// Stop all narration audio
		SoundManager.Find ().StopNarratorAudio ();

		// Narration plays only for accessible levels, so a locked preview stays silent after the
		// stop above.
		string narration = XmlUtils.GetXmlAttr (doc.SelectSingleNode ("level/cutscene"), "narrator", null);
		// Play new
		if (narration != null && accessible) {
			narration = narration.Substring (9); // remove 'narrator/'
			AudioClip clipToPlay = BundleManager.Instance.LoadAsset<AudioClip> ("narrator", narration);
			if (clipToPlay != null) {
				SoundManager.Find().PlayNarratorAudio (clipToPlay);
			}
		}

		XmlNode achievements = doc.SelectSingleNode ("level/achievements");
		Achievements.Instance.ParseAchievements (achievements);

        achievementsHeader.text = headerLabel.text.Split(':')[0] + ": CHALLENGES";

        // The value saved under level + "_achievement" counts earned stars. With 2 stars, the
        // first two challenge lines show a star and the third does not. Exactly three lines and
        // three parsed achievements are read.
        int stars = 0;
		if (DataManager.Instance.HasData (level + "_achievement")) {
			stars = DataManager.Instance.GetData<int> (level + "_achievement");
        }

        for (int i=0; i!= 3; ++i) {
	        achievementLines [i].star.SetActive (false);
	        achievementLines [i].label.text = Achievements.Instance.achievementDatas [i].exp;

	        if (i + 1 <= stars) {
				achievementLines [i].star.SetActive (true);
			}
		}

        mScenes.Add(new Scene { page = 4, subpage = 0});
        mainBox.gameObject.SetActive(true);
        SelectScene(0);
    }

    private bool IsLevelAccessible(int i) {
        return mLevels[i].prereq == null || LevelManager.IsLevelComplete(mLevels[i].prereq);
    }

    /// <summary>
    /// istr is the button's targetParam, the level index as text. Locked levels still load for
    /// preview, but Accept and the Next/Prev buttons are turned off and the story is grayed.
    /// </summary>
    private void SelectMissionLevel(string istr) {
        mSelLevelIdx = Convert.ToInt32(istr);
        string level = mLevels[mSelLevelIdx].level;
        bool accessible = IsLevelAccessible(mSelLevelIdx);
        LoadMissionLevel(level, accessible);
        if(accessible) {
            lockIcon.enabled = false;
            lockLabel.enabled = false;
            acceptButton.enabled = true;
            storyLabel.OverrideColor = Color.white;
            nextButton.SetActive(true);
            prevButton.SetActive(true);
        } else {
            lockIcon.enabled = true;
            lockLabel.enabled = true;
            // The first level has no previous mission in the list, so its lock text refers to
            // normal mode instead.
            if(mSelLevelIdx == 0) {
                lockLabel.text = "Complete normal mode to unlock.";
            } else {
                lockLabel.text = "Complete the previous mission to unlock.";
            }
            nextButton.SetActive(false);
            prevButton.SetActive(false);
            acceptButton.enabled = false;
            storyLabel.OverrideColor = Color.gray;
        }
        foreach(GameObject o in mMissionButtons) {
            o.GetComponent<GuiImage>().GuiColor = Color.white;
        }
        mMissionButtons[mSelLevelIdx].GetComponent<GuiImage>().GuiColor = selectedButtonTint;
    }

    /// <summary>
    /// Replaces all mission buttons for the current mode and spaces them evenly: with 4 levels,
    /// each is 0.25 wide at x 0, 0.25, 0.5 and 0.75.
    /// </summary>
    private void LoadChapter(bool selectHighest) {
        mLevels = (mHardMode.Value ? mChapterInfo.HardLevels : mChapterInfo.NormalLevels).ToArray();

        if(mMissionButtons != null) {
            foreach(GameObject o in mMissionButtons) {
                Destroy(o);
            }
        }
        mMissionButtons = new GameObject[mLevels.Length];
        // Ends as the highest accessible index, or -1 if none is accessible, in which case level 0
        // is selected.
        int selectedLevel = -1;
        for(int i = 0; i < mLevels.Length; ++i) {
            GameObject btn = Instantiate(missionButtonPrefab);
            btn.transform.parent = missionButtonRow.gameObject.transform;
            if (DataManager.Instance.HasData (mLevels [i].level + "_achievement")) {
                btn.GetComponent<MissionButtonScript>().SetStars(DataManager.Instance.GetData<int>(mLevels[i].level + "_achievement"));
            } else {
                btn.GetComponent<MissionButtonScript>().SetStars(0);
            }
            mMissionButtons[i] = btn;
            MissionButtonInfo btninfo = GetBtnInfo(mLevels[i].buttonName);
            GuiImage img = btn.GetComponent<GuiImage>();
            img.location.width = 1.0f / mLevels.Length;
            img.location.x = (1.0f / mLevels.Length) * i;
            GuiButton b = btn.GetComponent<GuiButton>();
            b.location.width = 1.0f / mLevels.Length;
            b.location.x = (1.0f / mLevels.Length) * i;
            b.target = gameObject;
            // Locked and unlocked buttons send the same message with their index, so a locked
            // level can still be previewed; only the texture differs.
            if(IsLevelAccessible(i)) {
                img.texture = btninfo.normalTexture;
                b.targetMessage = "SelectMissionLevel";
                b.targetParam = i.ToString();
                selectedLevel = i;
            } else {
                img.texture = btninfo.lockedTexture;
                b.targetMessage = "SelectMissionLevel";
                b.targetParam = i.ToString();
            }
        }
        if(selectHighest) {
            SelectMissionLevel(selectedLevel < 0 ? "0" : selectedLevel.ToString());
        } else {
            SelectMissionLevel(mSelLevelIdx.ToString());
        }
    }

    /// <summary>
    /// For chapters three and four with the gambits expansion, the level name is put into the
    /// SelectGambitScript arguments (created, added or overwritten), and the gambit screen opens
    /// instead of the level. Without any gambits, AppUi gets an empty importedGambits list and the
    /// level loads directly.
    /// </summary>
    private void AcceptMission() {
        // Stop all narration audio
        SoundManager.Find().StopNarratorAudio();

        string level = mLevels[mSelLevelIdx].level;
        if(Registration.Instance.IsPurchase(PackageNames.GambitsExpansion) && IsGambitsSelectableFor(ChapterName)) {
            if(LevelManager.Instance.HasAnyGambits) {
                Hashtable args = InitArgs.Get(typeof(SelectGambitScript));
                if(args == null) {
                    InitArgs.Set(typeof(SelectGambitScript), new Hashtable() { { "level", level } });
                } else {
                    if(!args.ContainsKey("level")) {
                        args.Add("level", level);
                    } else {
                        args["level"] = level;
                    }
                    InitArgs.Set(typeof(SelectGambitScript), args);
                }
                LoadMenu("SelectGambitScreen");
                return;
            } else {
                InitArgs.Set(typeof(AppUi), new Hashtable() { { "importedGambits", new List<string>() } });
            }
        }

        LoadLevel(level);
    }

    public override void GoBack() {
        // Stop all narration audio
        SoundManager.Find().StopNarratorAudio();
        
        base.GoBack();
    }

    private bool IsGambitsSelectableFor(string chapter) {
        return chapter.Equals("chapterthree") || chapter.Equals("chapterfour");
    }
    /// <summary>
    /// The chapter XML must be loaded and mHardMode created before SetHardMode, which loads the
    /// chapter and selects its highest accessible level.
    /// </summary>
    private void Start() {
        base.Start();

        string path = "chapters/" + ChapterName;
        Debug.Log("Loading " + path);
        string xml = Resources.Load<TextAsset>(path).text;
        XmlSerializer serializer = new XmlSerializer(typeof(ChapterInfo));
        mChapterInfo = serializer.Deserialize(new StringReader(xml)) as ChapterInfo;

        GuiImage backdropImage = GameObject.FindGameObjectWithTag(backdropFindTag).GetComponent<GuiImage>();
        Texture2D bgTex = BundleManager.Instance.LoadAsset<Texture2D>("cutscene", ChapterName);
        backdropImage.texture = bgTex;

        chatperTitleLabel.text = mChapterInfo.title;

        mHardMode = new BoolPrefBackedVar(ChapterName + ".hardmode", false);
        SetHardMode(mHardMode.Value, true);
    }

    // Secret function used for testing
    public void UnlockAll() {
        foreach(LevelInfo info in mLevels) {
            LevelManager.Instance.MarkComplete(info.level);
        }
        SetHardMode(mHardMode.Value, true);
    }
}
