/*
 * Shows a player's starting cards in a fixed grid of card slots. SetPages splits each input page
 * into chunks of cardObjects.Length entries and stores them in mPages. It also appends one Scene
 * per chunk to the caller's list, so the briefing screen can later call SelectPage with that
 * chunk's index. SelectPage fills the slots and header, and ViewCard opens the zoomed view of a
 * slot's card.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CardQty {
    public int qty;
    public string card;
}

public class CardPage {
    public string pageName;
    public CardQty[] cards;

    /// <summary>
    /// Sums qty, not entries, so a page with 2 Viper and 8 Scout gives 10.
    /// </summary>
    public int TotalCardQty {
        get {
            int ret = 0;
            foreach(CardQty cq in cards) {
                ret += cq.qty;
            }
            return ret;
        }
    }
}

public class MissionIntroPlayerScreen : MonoBehaviour {
    public GuiLabel authLabel;
    public GuiLabel headerLabel;
    public GuiLabel playerNameLabel;
    public GuiImage avatarImage;
    public GameObject[] cardObjects;
    public GuiButton scrollerButton;
    public MissionIntroZoomCardScript zoomCard;

    private int mSelPageIdx;
    private CardPage[] mPages;

    /// <summary>
    /// The slot's first child carries both the quantity label and the card image. A null texture
    /// clears the image; otherwise the card name is loaded from the hires bundle.
    /// </summary>
    private void SetCardObject(int idx, string label, string texture) {
        GameObject child0 = cardObjects[idx].transform.GetChild(0).gameObject;
        child0.GetComponent<GuiLabel>().text = label;
        if(texture == null) {
            child0.GetComponent<GuiImage>().texture = null;
        } else {
            Texture2D t2d = BundleManager.Instance.LoadAsset<Texture2D>("hires", texture);
            child0.GetComponent<GuiImage>().texture = t2d;
        }
    }

    public void SelectPage(int idx) {
        mSelPageIdx = idx;
        Debug.Log("Selecting page " + idx);

        CardPage page = mPages[mSelPageIdx];
        for(int i = 0; i < cardObjects.Length; ++i) {
            // Slots past the page's cards are blanked, so a short last page shows nothing left
            // over from the previous page.
            if(i >= page.cards.Length) {
                SetCardObject(i, string.Empty, null);
            } else {
                SetCardObject(i, page.cards[i].qty.ToString(), page.cards[i].card);
            }
        }

        headerLabel.text = page.pageName;
    }

    public void NextPage() {
        SelectPage((mSelPageIdx + 1) % mPages.Length);
    }

    /// <summary>
    /// pagenum is zero-based: with 8 slots and 10 entries, the first page reads "Name Page 1/2 (N
    /// cards)". A single page omits the page numbers, and a zero total shows the bare name.
    /// </summary>
    private string formatPageName(string name, int totalqty, int pagenum, int totalpages) {
        if(totalqty == 0)
            return name;
        if(totalpages == 1) {
            return string.Format("{0} ({1} cards)", name, totalqty);
        } else {
            return string.Format("{0} Page {2}/{3} ({1} cards)", name, totalqty, pagenum+1, totalpages);
        }
    }

    //
    //  scene_page is the page index of 'this' for scenes list
    //
    public void SetPages(CardPage[] inpages, List<Scene> scenes, int scene_page) {
        List<CardPage> pages = new List<CardPage>();
        List<CardQty> cards = new List<CardQty>();

        foreach(CardPage page in inpages) {
            int totalqty = page.TotalCardQty;
            // With 8 slots, integer division gives 1 page for 1 to 8 entries and 2 for 9 to 16.
            // For an empty page, (-1)/8 truncates to 0, so it still counts as one page.
            int totalpages = (page.cards.Length-1)/cardObjects.Length + 1;
            int pagen = 0;
            foreach(CardQty cq in page.cards) {
                cards.Add(cq);
                if(cards.Count == cardObjects.Length) {
                    string pagename = formatPageName(page.pageName, totalqty, pagen, totalpages);
                    pages.Add(new CardPage{pageName=pagename, cards=cards.ToArray()});
                    scenes.Add(new Scene{page=scene_page, subpage=pages.Count-1});
                    cards.Clear();
                    pagen += 1;
                }
            }
            // A leftover partial chunk becomes its own page, and an input page with no cards still
            // yields one empty page, so every input page gets at least one scene.
            if(cards.Count > 0 || pagen == 0) {
                string pagename = formatPageName(page.pageName, totalqty, pagen, totalpages);
                pages.Add(new CardPage{pageName=pagename, cards=cards.ToArray()});
                scenes.Add(new Scene{page=scene_page, subpage=pages.Count-1});
            }
            // Clearing here keeps a chunk from spanning two input pages.
            cards.Clear();
        }
        mPages = pages.ToArray();

        SelectPage(0);
        scrollerButton.enabled = false;
    }

    /// <summary>
    /// The index arrives as text from a button message, and indexes of empty slots are ignored.
    /// </summary>
    public void ViewCard(string stridx) {
        int idx = System.Convert.ToInt32(stridx);
        CardPage page = mPages[mSelPageIdx];
        if(idx < page.cards.Length) {
            string cardname = page.cards[idx].card;
            zoomCard.ViewCard(CardDefs.Instance.GetDef(cardname));
        }
    }

    public void Start() {
	}
}
