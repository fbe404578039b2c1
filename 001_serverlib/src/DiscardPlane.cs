/*
 * Lays a list of cards out in a grid over this plane, tweening each card from its current
 * destination to a grid slot. Unzoom tweens every card back. ZoomCards or ZoomCardsModal opens the
 * view and records each card's prior destination by index. ScrollUp and ScrollDown shift every
 * slot by one row. A click on open space over the plane closes the view. In modal mode Unzoom also
 * adds an animation step that destroys the shown cards' objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiscardPlane : MonoBehaviour
{
	public AppUi Ui;
	/// <summary>
	/// Static, so all planes share the grid shape; NumRows is how many rows fit before the down
	/// scroller is offered.
	/// </summary>
	public static int NumRows = 2;
	public static int NumCols = 5;
	public float xSpace = 0.5f;
	public float ySpace = 1.5f;
	/// <summary>
	/// Anchor for slot 0, captured at Start; every slot is an offset from it.
	/// </summary>
	private SaveTransform mZoomDiscard0;
	private List<SaveTransform> mOldLocs;
	private List<GameCard> mZoomCards;

	public ButtonScript UpScroller;
	public ButtonScript DownScroller;
	private int mScrollPos = 0;

	public GuiLabel Label;

	public bool ModalMode = false;

	// Use this for initialization
	void Start ()
	{
		mZoomDiscard0 = SaveTransform.SaveLoc(Ui, "ZoomDiscard0");
		UpScroller.Visible = false;
		DownScroller.Visible = false;
		Visible = false;
		Label.text = string.Empty;
	}

	/// <summary>
	/// With 12 cards and 5 columns, lastRow is 11/5 = 2. At scroll 0, 2 - 0 &gt;= 2 shows Down;
	/// after one scroll Down hides and Up shows. With no cards, -1/5 truncates to 0, so both stay
	/// hidden.
	/// </summary>
	private void ShowScrollers()
	{
		UpScroller.Visible = mScrollPos > 0;
		int lastRow = (mZoomCards.Count - 1)/NumCols;
		DownScroller.Visible = (lastRow - mScrollPos) >= NumRows;
	}

	public void ScrollUp()
	{
		ScrollBy(-1);
	}
	
	public void ScrollDown()
	{
		ScrollBy(1);
	}

	/// <summary>
	/// There is no bound check here; range relies on the scrollers only being visible when a move
	/// is valid. Each slot is recomputed from its base position plus 1.5 * mScrollPos, so offsets
	/// do not accumulate.
	/// </summary>
	private void ScrollBy(int delta)
	{
		mScrollPos += delta;
		Ui.BeginAnim(0);
		for (int j = 0; j < mZoomCards.Count; j++)
		{
			GameCard c = mZoomCards[j];
			GetZoomDiscardLoc(j).Offset(0, 0, 1.5f * mScrollPos).TweenTo(c, 0.5f);
		}
		Ui.CommitAnim();
		ShowScrollers();
	}

	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// hotControl is 0 when no IMGUI control owns the mouse, so clicks on on-screen buttons do not
	/// close the view.
	/// </summary>
	public void OnMouseDown()
	{
		// Only close if mouse down in the open
		if (GUIUtility.hotControl == 0)
		{
			Unzoom();
		}
	}

	public bool Visible
	{
		get {return gameObject.GetComponent<Renderer>().enabled;}
		set {
			gameObject.GetComponent<Renderer>().enabled = value;
			gameObject.GetComponent<Collider>().enabled = value;
		}
	}

	/// <summary>
	/// Integer division picks the row: with 5 columns, i = 7 gives col 0.5 * 2 = 1.0 and row -(1) *
	/// 1.5 = -1.5.
	/// </summary>
	public SaveTransform GetZoomDiscardLoc(int i)
	{
		float col = xSpace * (i % NumCols);
		float row = -(i / NumCols) * ySpace;
		return mZoomDiscard0.Offset(col, 0, row);
	}

	/// <summary>
	/// mOldLocs and mZoomCards are index-aligned so Unzoom can pair each card with its old spot;
	/// the copy keeps that pairing independent of later changes to the caller's list.
	/// </summary>
	private void ZoomCardsImpl(string alabel, List<GameCard> cards)
	{
		mScrollPos = 0;
		Visible = true;
		mOldLocs = new List<SaveTransform>();
		mZoomCards = new List<GameCard>(cards); // save a copy

		Ui.BeginAnim(0); // do this before we change their cur locations!
		for (int j = 0; j < cards.Count; j++)
		{
			GameCard c = cards[j];
			mOldLocs.Add(CardScript.Get(c).DestLoc);
			GetZoomDiscardLoc(j).TweenTo(c, 0.5f);
		}
		Ui.CommitAnim();
		ShowScrollers();
		Label.text = alabel;
	}
	public void ZoomCards(string alabel, List<GameCard> cards)
	{
		// Ignored while already open or while any UI animation runs.
		if (Visible || Ui.IsAnimating()) return;
		ModalMode = false;
		Debug.Log("ZoomCards() called");
		ZoomCardsImpl(alabel, cards);
	}

	public void ZoomCardsModal(string alabel, List<GameCard> cards)
	{
		if (Visible || Ui.IsAnimating()) return;
		ModalMode = true;
		Debug.Log("ZoomCardsModal() called");
		ZoomCardsImpl(alabel, cards);
	}
	
	
	/// <summary>
	/// Sends each card back to the destination recorded for its index when the view opened.
	/// </summary>
	public void Unzoom()
	{
		if (!Visible)
			return;
		Ui.BeginAnim(0);
		for (int j = 0; j < mZoomCards.Count; j++)
		{
			GameCard c = mZoomCards[j];
			mOldLocs[j].TweenTo(c, 0.5f);
		}
		Ui.CommitAnim();

		if (ModalMode)
		{
			Ui.AddAnim(new DelegateAnim(delegate {
				Debug.Log("DESTROYING UnzoomModal! " + mZoomCards.Count);
				foreach (GameCard card in mZoomCards) {
					Destroy(card.gameObject);
				}
			}));
		}
		Visible = false;
		UpScroller.Visible = false;
		DownScroller.Visible = false;
		Label.text = string.Empty;
	}
}
